/*
 * Moves a sliding enemy along a surface. It runs faster while a ray detector sees a target and
 * goes back to normal speed inertiaTime seconds after losing it. Each physics step first decides
 * from the forward and horizontal checkers whether to turn around, then eases horizontal speed
 * toward the facing direction.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ForwardChecker))]
[RequireComponent(typeof(HorizontalChecker))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(RayDetector))]
public class BadSlider : Enemy 
{
    private Rigidbody2D rigidbody2D;
    private DetectorBase detector;

    private Signal signal;
    private SpriteSwitcher bodySpriteSwitcher;
    private ForwardChecker forwardChecker;
    private HorizontalChecker horizontalChecker;

    private bool isRunning;

    public  float runVelocity = 6f;
    public float moveVelocity = 3f;
    public  float inertiaTime = 1f;

    private float velocityXSmoothing;
    private float accelerationTime = 0.15f;

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        detector = GetComponent<DetectorBase>();
        forwardChecker = GetComponent<ForwardChecker>();
        horizontalChecker = GetComponent<HorizontalChecker>();
        bodySpriteSwitcher = this.GetRequiredComponentInChildren<SpriteSwitcher>();
        signal = this.GetRequiredComponentInChildren<Signal>();
    }

    private void Start()
    {
        detector.OnTargetDetected += OnTargetDetected;
        detector.OnTargetMissed += OnTargetMissed;
    }

    private void FixedUpdate()
    {
        // Since && binds tighter than ||, the slider turns in two cases: it is blocked ahead while
        // some horizontal check hits and it is not running, or the left check hits but not every
        // check does.
        if ((forwardChecker.any && horizontalChecker.any && !isRunning) || horizontalChecker.left && !horizontalChecker.all)
            Flip();

        // When no horizontal check hits, the velocity is not changed here and is left to the
        // physics engine.
        if (horizontalChecker.any)
            SetHorizontalVelocity(CalculateVelocity(isRunning ? runVelocity : moveVelocity));
    }

    public void OnTargetDetected(GameObject target)
    {
        SetState(EnemyState.Active);
        signal.Detection();
        isRunning = true;
        // Stops a pending revert, so a target found again within inertiaTime keeps the slider
        // running.
        StopCoroutine(nameof(RunInertia));
    }

    public void OnTargetMissed(GameObject target)
    {
        StartCoroutine(nameof(RunInertia));
    }

    private IEnumerator RunInertia()
    {
        yield return new WaitForSeconds(inertiaTime);
        SetState(EnemyState.Passive);
        signal.Miss();
        isRunning = false;
    }

    private void SetHorizontalVelocity(float x)
    {
        var velocity = rigidbody2D.velocity;
        velocity.x = x;
        rigidbody2D.velocity = velocity;
    }

    private float CalculateVelocity(float velocity)
    {
        // With scale.x of 1 and moveVelocity of 3, the target is 3; a negative scale reverses it.
        var target = transform.localScale.x * velocity;
        return Mathf.SmoothDamp(rigidbody2D.velocity.x, target, ref velocityXSmoothing, accelerationTime);
    }
}
