/*
 * Keeps a UI marker aimed at the object tagged Finish. If the exit lies inside this
 * RectTransform's world-space box, the marker sits on the exit; otherwise it is placed on the
 * nearest point of the box's edge and turned to face the exit. Each frame the edge point is found
 * by running NearestPathPoint over the box's corner path.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExitIcon : MonoBehaviour
{
    public RectTransform marker;

    private Transform exit;
    private RectTransform rectTransform;

    private List<Vector3> path = new List<Vector3>();

    private void Start()
    {
        rectTransform = transform as RectTransform;

		var go = GameObject.FindGameObjectWithTag("Finish");
        if (go != null)
        {
            exit = go.transform;
        }
    }

    private void Update()
    {
        path.Clear();
        var rect = rectTransform.rect;
        Bounds bounds;
        bounds = new Bounds();
        bounds.SetMinMax(transform.TransformPoint(rect.min), transform.TransformPoint(rect.max));

        if (bounds.Contains(exit.position))
        {
            marker.position = exit.position;
            marker.localEulerAngles = new Vector3(0, 0, -180);
        }
        else
        {
            // The corners run bottom-left, top-left, top-right, bottom-right and back to
            // bottom-left, so the five points form four segments that close the rectangle.
            path.Add(bounds.min);
            path.Add(new Vector2(bounds.min.x, bounds.max.y));
            path.Add(bounds.max);
            path.Add(new Vector2(bounds.max.x, bounds.min.y));
            path.Add(bounds.min);

            var nearestPathPoint = NearestPathPoint(path.ToArray(), exit.position);

            marker.position = nearestPathPoint;
            var direction = exit.position - marker.position;
            // This turns the marker about the view axis so its local up points from the edge
            // toward the exit.
            marker.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        }
    }

    /// <summary>
    /// Projects the point onto the line with t = dot(point - start, end - start) / |end - start|²,
    /// then clamps t to [0,1]. For example, start (0,0,0), end (4,0,0) and point (1,3,0) give t =
    /// 0.25 and the result (1,0,0); point (6,1,0) gives t = 1.5 and returns end.
    /// </summary>
    public static Vector3 NearestSegmentPoint(Vector3 start, Vector3 end, Vector3 point)
    {
        var sqrMagnitude = (end - start).sqrMagnitude;

        if (sqrMagnitude == 0.0f)
            return start;// or end

        var t = ((point.x - start.x) * (end.x - start.x) +
                 (point.y - start.y) * (end.y - start.y) +
                 (point.z - start.z) * (end.z - start.z)) / sqrMagnitude;

        if (t < 0.0f)
            return start;
        else if (t > 1.0f)
            return end;

        return new Vector3(start.x + t * (end.x - start.x),
                           start.y + t * (end.y - start.y),
                           start.z + t * (end.z - start.z));
    }

    public static float SqrDistanceSegmentPoint(Vector3 start, Vector3 end, Vector3 point, out Vector3 nearestPoint)
    {
        nearestPoint = NearestSegmentPoint(start, end, point);
        return (nearestPoint - point).sqrMagnitude;
    }

    /// <summary>
    /// Keeps the closest point across consecutive segments. Because of the strict comparison, ties
    /// keep the earlier segment. A one-point path returns path[0], and the Vector2 return drops z.
    /// </summary>
    public static Vector2 NearestPathPoint(Vector3[] path, Vector3 point)
    {
        Vector3 nearestPathPoint = path[0];
        float minDistance = float.PositiveInfinity;

        for (int i = 1; i < path.Length; i++)
        {
            var nearest = Vector3.zero;
            var distance = SqrDistanceSegmentPoint(path[i - 1], path[i], point, out nearest);

            if (minDistance > distance)
            {
                minDistance = distance;
                nearestPathPoint = nearest;
            }
        }

        return nearestPathPoint;
    }
}
