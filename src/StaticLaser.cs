/*
 * Runs a laser enemy on a timed cycle. After an initial delay, it alternates between an active
 * phase, with the beam renderer, detector and sparkles on, and a sleep phase with them off. Update
 * advances the phase counters by frame time. Activate and Sleep check the working flag, so each
 * switch is applied once. OnEnable uses the time stored by OnDisable to resume the cycle where it
 * would be had it kept running.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class StaticLaser : Enemy
{
    private ParticleSystem sparkles;
    private LineRenderer lineRenderer;
    private LineDetector detector;

    [SerializeField] private float delay;
    [SerializeField] private float activeTime;
    [SerializeField] private float sleepTime;

    public bool working;

    public float lastTime;
    public float currentDelay;
    public float currentActiveTime;
    public float currentSleepTime;

    private float fullTime
    {
        get
        {
            return activeTime + sleepTime;
        }
    }

    private void Awake()
    {
        sparkles = this.GetRequiredComponentInChildren<ParticleSystem>();
        lineRenderer = GetComponent<LineRenderer>();
        detector = GetComponent<LineDetector>();
    }

    private void Update()
    {
        if (currentDelay < delay)
        {
            currentDelay += Time.deltaTime;
            return;
        }

        if (currentActiveTime < activeTime)
        {
            currentActiveTime += Time.deltaTime;
            Activate();
            return;
        }

        if (currentSleepTime < sleepTime)
        {
            currentSleepTime += Time.deltaTime;
            Sleep();
            return;
        }

        // Both phases have elapsed, so the counters reset and the next frame starts a new active
        // phase. currentDelay is not reset, so the delay only applies once.
        currentActiveTime = 0;
        currentSleepTime = 0;
    }

    private void OnEnable()
    {
        // With activeTime 2 and sleepTime 3, suppose the laser was disabled at time 10 with
        // counters 2 and 1 and enabled at 14. Then offset = 4 + 3 = 7 and 7 % 5 = 2, which is not
        // below 2. So the active phase counts as done and sleep restarts from 0.
        var offsetTime = Time.time - lastTime + currentActiveTime + currentSleepTime;
        var cycledOffset = offsetTime % fullTime;
        if (cycledOffset < activeTime)
        {
            currentActiveTime = cycledOffset;
            currentSleepTime = 0;
        }
        else
        {
            currentActiveTime = activeTime;
            currentSleepTime = cycledOffset - activeTime;

            // Landing in the sleep phase while still flagged working clears leftover sparkles at
            // once; Sleep then runs on the next counted frame.
            if (working)
                sparkles.Clear();
        }
    }

    private void OnDisable()
    {
        lastTime = Time.time;
    }

    public void Activate()
    {
        if (working)
            return;

        SetState(EnemyState.Active);
        sparkles.Play();
        lineRenderer.enabled = true;
        detector.enabled = true;
        working = true;
    }

    public void Sleep()
    {
        if (!working)
            return;

        SetState(EnemyState.Passive);
        sparkles.Stop();
        lineRenderer.enabled = false;
        detector.enabled = false;
        working = false;
    }
}
