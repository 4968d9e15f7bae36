/*
 * A mine that arms when its circle detector sees a target. On detonation it plays an explosion,
 * shakes the camera, pushes nearby bodies away, applies the base mine damage and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(CircleDetector))]
public class ExplodingMine : MineBase
{
    [SerializeField] private float repulsionRadius = 5.0f;
    [SerializeField] private float repulsionForce = 5.0f;
    [SerializeField] private LayerMask repulsionMask;

    private DetectorBase detector;
    private Signal signal;

    protected override void Awake()
    {
        base.Awake();

        signal = this.GetRequiredComponentInChildren<Signal>();
        detector = GetComponent<DetectorBase>();
        detector.OnTargetDetected += OnTargetDetected;
    }

    public void OnTargetDetected(GameObject target)
    {
        signal.Detection();
        Activate();
    }

    void ApplyForce()
    {
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, repulsionRadius, repulsionMask);
        foreach (Collider2D hit in hits)
        {
            float hitDistance = Vector3.Distance(transform.position, hit.transform.position);
            // Force falls off linearly from full at the center to zero at the radius, e.g. radius
            // 5, force 5 and distance 2 give 3.
            float hitForce = repulsionForce * (1.0f - hitDistance / repulsionRadius);

            // The impulse points from the mine toward the hit collider's transform and is applied
            // to that collider's attached rigidbody.
            hit.attachedRigidbody.AddForce(hitForce * (hit.transform.position - transform.position).normalized, ForceMode2D.Impulse);
        }
    }

    protected override void OnDetonated()
    {
        SceneSingleton<SceneEffects>.sceneInstance.PlayExplosion(transform.position);
        SceneSingleton<CameraFollow>.sceneInstance.Shake(0.75f);
        ApplyForce();
        ApplyDamage();
        Destroy(gameObject);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        signal.Miss();
    }
}
