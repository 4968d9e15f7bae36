/*
 * Casts a ray from the object along its transformed direction for a set distance to find a target
 * on the target mask. The target counts only if a ray toward its transform passes no obstacle. The
 * gizmo draws the ray.
 */
using UnityEngine;

public class RayDetector : DetectorBase
{
    [SerializeField] private float distance;
    [SerializeField] private Vector2 direction;

    protected override GameObject FixedUpdateDetection()
    {
        RaycastHit2D target = Physics2D.Raycast(transform.position, transform.TransformVector(direction), distance, targetMask);

        if (target)
        {
            Vector3 targetDirection = target.transform.position - transform.position;
            float targetDistance = Vector3.Distance(transform.position, target.transform.position);

            RaycastHit2D hit = Physics2D.Raycast(transform.position, targetDirection, targetDistance, obstacleMask);
            if (!hit)
            {
                return target.transform.gameObject;
            }
        }

        return null;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawRay(transform.position, transform.TransformVector(direction).normalized * distance);
    }
}
