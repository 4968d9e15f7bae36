/*
 * Casts three parallel rays along the object's local right axis each physics step, from points
 * spread vertically around a center, and publishes which rays hit and the shortest hit distance.
 * Physics2D's global query settings are swapped for this component's own during the casts and
 * restored afterwards, so other queries keep their settings. The gizmos draw the same rays.
 */
using UnityEngine;

public class ForwardChecker : MonoBehaviour
{
    [SerializeField] private Vector2 offset;
    [SerializeField] private float rayLength;
    [SerializeField] private float verticalSeparation;
    [SerializeField] private LayerMask collisionMask;
    [SerializeField] private bool queriesStartInColliders;
    [SerializeField] private bool queriesHitTriggers;

    public bool top;
    public bool center;
    public bool bottom;
    [HideInInspector]
    public float distance;

    public bool all
    {
        get
        {
            return top && bottom && center;
        }
    }

    public bool any
    {
        get
        {
            return top || bottom || center;
        }
    }

    public float RayLength => rayLength;

    void FixedUpdate()
    {
        top = bottom = center = false;
        // With separation 1 and offset (0.2, 0), the rays start at local (0.2, 0.5), (0.2, 0) and
        // (0.2, -0.5).
        Vector3 topStart = transform.TransformPoint(new Vector2(0, verticalSeparation / 2.0f) + offset);
        Vector3 centerStart = transform.TransformPoint(offset);
        Vector3 bottomStart = transform.TransformPoint(new Vector2(0, -verticalSeparation / 2.0f) + offset);

        // The current global flags are saved so they can be restored once the casts are done.
        bool currentStartInColliders = Physics2D.queriesStartInColliders;
        bool currentHitTriggers = Physics2D.queriesHitTriggers;
        
        Physics2D.queriesStartInColliders = queriesStartInColliders;
        Physics2D.queriesHitTriggers = queriesHitTriggers;

        // TransformVector includes scale, so a negative X scale flips the rays to point left.
        RaycastHit2D topRay = Physics2D.Raycast(topStart, transform.TransformVector(Vector2.right), rayLength, collisionMask);
        RaycastHit2D centerRay = Physics2D.Raycast(centerStart, transform.TransformVector(Vector2.right), rayLength, collisionMask);
        RaycastHit2D bottomRay = Physics2D.Raycast(bottomStart, transform.TransformVector(Vector2.right), rayLength, collisionMask);
        
        Physics2D.queriesStartInColliders = currentStartInColliders;
        Physics2D.queriesHitTriggers = currentHitTriggers;

        top = topRay;
        center = centerRay;
        bottom = bottomRay;

        // The distance stays at float.MaxValue when no ray hits; otherwise the smallest hit
        // distance wins, e.g. hits at 0.8 and 0.5 give 0.5.
        distance = float.MaxValue;
        if (top && distance > topRay.distance)
        {
            distance = topRay.distance;
        }
        if (center && distance > centerRay.distance)
        {
            distance = centerRay.distance;
        }
        if (bottomRay && distance > bottomRay.distance)
        {
            distance = bottomRay.distance;
        }
    }

    void OnDrawGizmosSelected()
    {
        Vector3 topStart = transform.TransformPoint(new Vector2(0, verticalSeparation / 2.0f) + offset);
        Vector3 centerStart = transform.TransformPoint(offset);
        Vector3 bottomStart = transform.TransformPoint(new Vector2(0, -verticalSeparation / 2.0f) + offset);

        Gizmos.color = Color.red;
        Gizmos.DrawRay(topStart, transform.TransformVector(Vector2.right) * rayLength);
        Gizmos.DrawRay(centerStart, transform.TransformVector(Vector2.right) * rayLength);
        Gizmos.DrawRay(bottomStart, transform.TransformVector(Vector2.right) * rayLength);
    }


}
