/*
 * Floats a pickup up and down. When any trigger collider enters it, it announces the collection,
 * plays the scene's coin effect at its position and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class Coin : MonoBehaviour 
{
    [SerializeField] private float speed = 1f;
    [SerializeField] private float amplitude = 0.3f;

    private Vector2 start;
    private float random;
    private new Renderer renderer;

    private void Start()
    {
        random = Random.value;
        renderer = GetComponent<Renderer>();
        renderer.sharedMaterial.SetFloat("_Random", random);
        start = transform.position;
    }

    private void Update()
    {
        // The start position is added to the phase, so coins in different places bob out of step;
        // with amplitude 0.3, y stays within 0.3 of its start.
        var dY = Mathf.Sin(Time.time * speed + start.y + start.x) * amplitude;
        var pos = transform.position;
        pos.y = start.y + dY;
        transform.position = pos;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Messenger.Invoke(Events.OnCoinCollected);
        SceneSingleton<SceneEffects>.sceneInstance.PlayCoin(transform.position);
        Destroy(gameObject);
    }
}
