/*
 * Tests whether a collider on layerMask lies within distance and inside a cone of angle degrees
 * around direction.
 */
using UnityEngine;

public static class Ray2DUtils
{
    public static bool ConeRaycast(Vector2 origin, Vector2 direction, float angle, float distance, int layerMask)
    {
        foreach (Collider2D collider in Physics2D.OverlapCircleAll(origin, distance, layerMask))
        {
            Vector2 toDir = ((Vector2)collider.transform.position - origin);
            // The angle is compared as a half angle, so 90 admits up to 45° either side. The first
            // qualifying collider in overlap order decides the result.
            if (Vector2.Angle(toDir, direction) < angle / 2f)
            {
                return Physics2D.Raycast(origin, toDir, distance, layerMask);
            }
        }

        return false;
    }
}
