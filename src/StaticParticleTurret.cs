/*
 * A fixed turret that fires its child ParticleLauncher on every physics step while the detector on
 * the same object reports a target and the launcher is ready. A detected target triggers the
 * signal's Detection cue, and each launcher reload triggers its Miss cue; losing a target does
 * nothing.
 */
using UnityEngine;

public class StaticParticleTurret : MonoBehaviour
{
    protected DetectorBase detector;
    protected Signal signal;
    protected ParticleLauncher particleLauncher;

    private void Awake()
    {
        detector = GetComponent<DetectorBase>();
        particleLauncher = this.GetRequiredComponentInChildren<ParticleLauncher>();
        signal = this.GetRequiredComponentInChildren<Signal>();
        
    }

    private void Start()
    {
        detector.OnTargetDetected += OnTargetDetected;
        detector.OnTargetMissed += OnTargetMissed;
        particleLauncher.OnLauncherReloaded += OnLauncherReloaded;
    }

    private void FixedUpdate()
    {
        if (detector.detected && particleLauncher.isReady)
            particleLauncher.Launch();
    }

    private void OnLauncherReloaded()
    {
        signal.Miss();
    }

    private void OnTargetDetected(GameObject o)
    {
        signal.Detection();
    }

    private void OnTargetMissed(GameObject o)
    {
    }
}
