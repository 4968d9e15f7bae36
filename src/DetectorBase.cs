using System;
using UnityEngine;

/// <summary>
/// Asks the subclass each physics step what it sees and reports the changes: the old target as
/// missed, the new one as detected. Switched off, it sees nothing.
/// </summary>
public abstract class DetectorBase : MonoBehaviour
{
    public event Action<GameObject> OnTargetDetected = delegate { };
    public event Action<GameObject> OnTargetMissed = delegate { };

    public LayerMask targetMask;
    [SerializeField] protected LayerMask obstacleMask;

    public bool detected { get; private set; }
    public GameObject target { get; private set; }

    protected abstract GameObject FixedUpdateDetection();

    /// <summary>
    /// The unit direction at an angle from the right axis; a local angle is turned with the
    /// object's rotation.
    /// </summary>
    protected Vector3 DirFromAngle(float angleInDegrees, bool local)
    {
        if (local)
        {
            angleInDegrees += transform.eulerAngles.z;
        }

        return new Vector3(Mathf.Cos(angleInDegrees * Mathf.Deg2Rad), Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0);
    }

    private void FixedUpdate()
    {
        SetTarget(FixedUpdateDetection());
    }

    private void OnDisable()
    {
        SetTarget(null);
    }

    /// <summary>
    /// Compared by reference, so a target that was destroyed is still reported missed.
    /// </summary>
    private void SetTarget(GameObject seen)
    {
        if (ReferenceEquals(seen, target))
        {
            return;
        }

        GameObject last = target;
        target = seen;
        detected = seen != null;

        if (!ReferenceEquals(last, null))
        {
            OnTargetMissed(last);
        }

        if (detected)
        {
            OnTargetDetected(seen);
        }
    }
}
