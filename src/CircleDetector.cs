/*
 * Detects a target within a circle around the object. The first collider found on the target mask
 * counts only if a ray toward its transform position hits nothing on the obstacle mask. The gizmo
 * shows the radius.
 */
using UnityEngine;

public class CircleDetector : DetectorBase
{
    public float radius;

    protected override GameObject FixedUpdateDetection()
    {
        Collider2D target = Physics2D.OverlapCircle(transform.position, radius, targetMask);

        if (target)
        {
            Vector3 targetDirection = target.transform.position - transform.position;
            float targetDistance = Vector3.Distance(transform.position, target.transform.position);

            // The ray is as long as the distance to the target, so obstacles behind the target are
            // ignored.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, targetDirection, targetDistance, obstacleMask);
            if (!hit)
            {
                return target.gameObject;
            }
        }

        return null;
    }

    void OnDrawGizmosSelected()
    {
        Color arcColor = Color.cyan;
        Gizmos.color = arcColor;
        GizmosUtils.DrawWireArc(transform.position, Vector3.forward, Vector3.right, 360, radius, arcColor);

        arcColor.a = 0.1f;
        GizmosUtils.DrawSolidArc(transform.position, Vector3.forward, Vector3.right, 360, radius, arcColor);
    }
}
