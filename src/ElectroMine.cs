/*
 * A mine that arms itself when its detector reports a target and pings the child signal as it
 * does. On detonation it spawns a discharge effect, applies the base mine damage, shakes the
 * camera and destroys itself. On deactivation the signal reports a miss.
 */
using UnityEngine;

[RequireComponent(typeof(FieldDetector))]
public class ElectroMine : MineBase
{
    [SerializeField] private ParticleSystem dischargePrefab;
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

    protected override void OnDetonated() 
    {
        Instantiate(dischargePrefab, transform.position, transform.rotation);
        ApplyDamage();
        SceneSingleton<CameraFollow>.sceneInstance.Shake(0.75f);
        Destroy(gameObject);
    }

    public override void Deactivate() 
    {
        base.Deactivate();
        signal.Miss();
    }
}
