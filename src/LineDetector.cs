/*
 * Detects the first collider on the target mask along a line segment, with no obstacle check. The
 * segment's ends are taken either as world points or as local points transformed by the object,
 * and the gizmo draws the same segment.
 */
using UnityEngine;

public class LineDetector : DetectorBase
{
    [SerializeField] private Vector2 start;
    [SerializeField] private Vector2 end;

    [SerializeField]
    private bool worldSpace = true;

    public Vector2 Start { get => start; set => start = value; }
    public Vector2 End { get => end; set => end = value; }
    public bool WorldSpace { get => worldSpace; set => worldSpace = value; }

    protected override GameObject FixedUpdateDetection()
    {
        Vector2 worldStart = start;
        Vector2 worldEnd = end;

        if (!worldSpace)
        {
            // In local mode the ends move, rotate and scale with the object, e.g. end (2,0) under
            // scale 2 with no rotation lies 4 units from the object.
            worldStart = transform.TransformPoint(worldStart);
            worldEnd = transform.TransformPoint(worldEnd);
        }

        RaycastHit2D target = Physics2D.Linecast(worldStart, worldEnd, targetMask);

        if (target)
        {
            return target.transform.gameObject;
        }

        return null;
    }

    void OnDrawGizmosSelected()
    {
        Vector2 worldStart = start;
        Vector2 worldEnd = end;

        if (!worldSpace)
        {
            worldStart = transform.TransformPoint(worldStart);
            worldEnd = transform.TransformPoint(worldEnd);
        }

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(worldStart, worldEnd);
    }
}
