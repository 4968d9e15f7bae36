/*
 * Detects a target inside a view cone. The first collider on the target mask within the view
 * radius counts only if its direction lies within half the view angle of the facing and a ray to
 * it meets no obstacle. The facing comes from the direction angle scaled by the world scale, so a
 * negative scale mirrors it. The gizmo draws the circle, the two cone edges and a shaded cone.
 */
using UnityEngine;

public class FieldDetector : DetectorBase
{
    [SerializeField] private float direction;
    [SerializeField] private float viewRadius = 3.0f;
    [SerializeField, Range(0, 360)] private float viewAngle = 90.0f;

    public float ViewAngle { get => viewAngle; }
    public float ViewRadius => viewRadius;
    private Vector2 worldDirection
    {
        get
        {
            Vector3 localDirection = DirFromAngle(direction, true);
            localDirection.Scale(transform.lossyScale);
            return localDirection;
        }
    }

    protected override GameObject FixedUpdateDetection()
    {
        Collider2D target = Physics2D.OverlapCircle(transform.position, viewRadius, targetMask);

        if (target)
        {
            Vector3 targetDirection = target.transform.position - transform.position;
            float targetDistance = Vector3.Distance(transform.position, target.transform.position);

            // A 90-degree view angle accepts targets less than 45 degrees off the facing on either
            // side.
            if (Vector2.Angle(worldDirection, targetDirection) < viewAngle / 2)
            {
                RaycastHit2D hit = Physics2D.Raycast(transform.position, targetDirection, targetDistance, obstacleMask);
                if (!hit)
                {
                    return target.gameObject;
                }
            }
        }

        return null;
    }

    void OnDrawGizmosSelected()
    {
        Color arcColor = Color.cyan;
        Gizmos.color = arcColor;
        GizmosUtils.DrawWireArc(transform.position, -Vector3.forward, Vector3.right, 360, ViewRadius, arcColor);

        var directAngle = Vector2.SignedAngle(Vector2.right, worldDirection);
        Vector3 leftDir = DirFromAngle(-ViewAngle / 2 + directAngle, false);
        Vector3 rightDir = DirFromAngle(ViewAngle / 2 + directAngle, false);
        Gizmos.DrawLine(transform.position, transform.position + leftDir * ViewRadius);
        Gizmos.DrawLine(transform.position, transform.position + rightDir * ViewRadius);

        arcColor.a = 0.1f;
        // The shaded arc starts at one edge and sweeps the view angle about the negative Z axis.
        GizmosUtils.DrawSolidArc(transform.position, -Vector3.forward, rightDir, ViewAngle, ViewRadius, arcColor);
    }
}
