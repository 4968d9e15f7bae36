using UnityEngine;

/// <summary>
/// Eases the camera toward its target plus offset each frame, with a shake that dies away.
/// </summary>
public class CameraFollow : SceneSingleton<CameraFollow>
{
    public Transform target;
    public Vector3 offset = new Vector3(0, 0, -10);

    [SerializeField] private float followSpeed = 5f;
    [SerializeField] private float shakeDamping = 3f;

    private Vector3 followPosition;
    private float shake;

    private void Awake()
    {
        followPosition = transform.position;
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    /// <summary>
    /// Jumps to the position plus offset at once, without easing.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        followPosition = position + offset;
        transform.position = followPosition;
    }

    /// <summary>
    /// A stronger shake replaces a weaker one; it fades by shakeDamping units per second.
    /// </summary>
    public void Shake(float strength)
    {
        shake = Mathf.Max(shake, strength);
    }

    private void LateUpdate()
    {
        if (target != null)
        {
            var goal = target.position + offset;
            followPosition += (goal - followPosition) * Mathf.Clamp01(followSpeed * Time.deltaTime);
        }

        var position = followPosition;
        if (shake > 0)
        {
            position += (Vector3)(Random.insideUnitCircle * shake);
            shake = Mathf.MoveTowards(shake, 0, shakeDamping * Time.deltaTime);
        }

        transform.position = position;
    }
}
