/*
 * Base for a turret that turns its gun toward a target reported by the detector and fires through
 * the child bullet launcher once it is aimed. Detector events set or clear the target and drive
 * the child signal. FixedUpdate turns the gun toward the target, or back to world up when nothing
 * is detected, and starts the attack coroutine when the launcher is ready and the aim is close
 * enough. The gunLocked flag, shared by FixedUpdate and the coroutine, freezes aiming while an
 * attack runs.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CircleDetector))]
public abstract class BulletTurret : MonoBehaviour
{
    [SerializeField] protected Transform gun;

    protected DetectorBase detector;
    protected Signal signal;
    protected BulletLauncher bulletLauncher;
    protected Transform target;
    protected bool gunLocked;

    [SerializeField] protected float rotationSpeed = 60;
    [SerializeField] protected float maxAttackAngle = 30;

    private void Awake()
    {
        detector = GetComponent<DetectorBase>();
        bulletLauncher = this.GetRequiredComponentInChildren<BulletLauncher>();
        signal = this.GetRequiredComponentInChildren<Signal>();
    }

    private void Start()
    {
        detector.OnTargetDetected += OnTargetDetected;
        detector.OnTargetMissed += OnTargetMissed;
    }

    void FixedUpdate()
    {
        if (detector.detected)
        {
            Vector3 targetDirection = target.position - gun.position;
            if (!gunLocked)
            {
                Quaternion targetRotation = Quaternion.LookRotation(Vector3.forward, targetDirection);
                gun.rotation = Quaternion.RotateTowards(gun.rotation, targetRotation, rotationSpeed * Time.deltaTime);
            }

            // With maxAttackAngle 30, firing starts only when the gun's up axis is less than 15
            // degrees from the target direction.
            if (!gunLocked && bulletLauncher.isReady && Vector2.Angle(targetDirection, gun.TransformDirection(Vector3.up)) < maxAttackAngle / 2.0f)
            {
                // gunLocked stops rotation and, until the attack ends, further starts.
                StartCoroutine("AttackIteration");
            }
        }
        else
        {
            Quaternion targetRotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
            gun.rotation = Quaternion.RotateTowards(gun.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }
    }

    void OnTargetDetected(GameObject o)
    {
        signal.Detection();
        target = o.transform;
    }

    void OnTargetMissed(GameObject o)
    {
        signal.Miss();
        target = null;
    }

    protected void PrepareBullet(GameObject bullet)
    {
        bullet.transform.rotation = gun.rotation;
    }

    protected IEnumerator AttackIteration()
    {
        gunLocked = true;
        yield return new WaitForSeconds(0.25f);

        // Detection is checked again after the quarter-second wind-up, and a lost target unlocks
        // the gun without firing.
        if (!detector.detected)
        {
            gunLocked = false;
            yield break;
        }

        GameObject bullet = bulletLauncher.Launch();

        if (bullet != null)
        {
            PrepareBullet(bullet);
        }

        // A second quarter second passes before unlocking, so consecutive attacks start at least
        // half a second apart.
        yield return new WaitForSeconds(0.25f);
        gunLocked = false;
    }
}
