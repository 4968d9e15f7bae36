/*
 * Drives a patrolling enemy that runs faster while a field detector sees a target. Detector events
 * set the running flag and state, and losing the target keeps the run going for inertiaTime
 * seconds before it reverts. Each physics step turns the enemy around when the forward checker
 * reports anything, then eases its horizontal speed toward the chosen velocity.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(FieldDetector))]
[RequireComponent(typeof(ForwardChecker))]
public class BadHead : Enemy 
{
    [SerializeField] private float moveVelocity = 1f;
    [SerializeField] private float runVelocity = 6f;
    [SerializeField] public  float inertiaTime = 1f;

    private Signal signal;
    private DetectorBase detector;
    private Rigidbody2D rigidbody2D;
    private ForwardChecker forwardChecker;

    private bool isRunning;

    private float velocityXSmoothing;
    private float accelerationTime = 0.15f;

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        detector = GetComponent<FieldDetector>();
        forwardChecker = GetComponent<ForwardChecker>();
        signal = this.GetRequiredComponentInChildren<Signal>();
    }

    private void Start()
    {
        detector.OnTargetDetected += OnTargetDetected;
        detector.OnTargetMissed += OnTargetMissed;
    }

    private void FixedUpdate()
    {
        if (forwardChecker.any)
            FlipImmideatly();

        SetHorizontalVelocity(CalculateVelocity(isRunning ? runVelocity : moveVelocity));
    }

    private void SetHorizontalVelocity(float x)
    {
        // Only x is replaced, so gravity and vertical motion are kept.
        var velocity = rigidbody2D.velocity;
        velocity.x = x;
        rigidbody2D.velocity = velocity;
    }

    public void OnTargetDetected(GameObject target)
    {
        SetState(EnemyState.Active);
        signal.Detection();
        isRunning = true;
        // Cancels a pending revert from an earlier miss, so a target found again within
        // inertiaTime keeps the enemy running.
        StopCoroutine(nameof(RunInertia));
    }

    public void OnTargetMissed(GameObject target)
    {
        StartCoroutine(nameof(RunInertia));
    }

    private IEnumerator RunInertia()
    {
        yield return new WaitForSeconds(inertiaTime);
        signal.Miss();
        SetState(EnemyState.Passive);
        isRunning = false;
    }

    private float CalculateVelocity(float velocity)
    {
        // The sign of the horizontal scale gives the facing: with scale.x of -1 and runVelocity of
        // 6, the target is -6. SmoothDamp then eases the current speed toward it over about
        // accelerationTime.
        var target = transform.localScale.x * velocity;
        return Mathf.SmoothDamp(rigidbody2D.velocity.x, target, ref velocityXSmoothing, accelerationTime);
    }
}
