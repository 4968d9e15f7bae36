/*
 * Probes a Rigidbody2D-driven box with short raycasts each physics step and records which sides
 * touch something on collisionMask, along with the last horizontal facing. Awake fixes how many
 * rays fit along each side. Every FixedUpdate then clears the flags and recomputes the inset
 * corners from the collider's current bounds. It casts sideways from the faceDir edge and
 * vertically from the edge that the vertical velocity points to. It never moves the body itself:
 * other components read the public collisions struct and set the velocity.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class Controller2D : MonoBehaviour
{
    public LayerMask collisionMask;
    public CollisionInfo collisions;

    /// <summary>
    /// Rays start this far inside each edge and reach the same distance beyond it, so only contact
    /// within one skin width registers.
    /// </summary>
    public float skinWidth = 0.015f;
    private float dstBetweenRays = 0.25f;

    private int horizontalRayCount;
    private int verticalRayCount;

    float horizontalRaySpacing;
    float verticalRaySpacing;

    BoxCollider2D collider;
    new Rigidbody2D rigidbody;

    RaycastOrigins raycastOrigins;

    void Awake()
    {
        collider = GetComponent<BoxCollider2D>();
        rigidbody = GetComponent<Rigidbody2D>();

        CalculateRaySpacing();
    }

    void FixedUpdate()
    {
        collisions.Reset();

        UpdateRaycastOrigins();

        HorizontalCollisions(rigidbody.velocity * Time.fixedDeltaTime);
        VerticalCollisions(rigidbody.velocity * Time.fixedDeltaTime);

        if (Mathf.Abs(rigidbody.velocity.x) > 0.025f)
        {
            // Only speeds above 0.025 update the facing, so a stop or a tiny drift keeps the
            // previous direction.
            collisions.faceDir = (int) Mathf.Sign(rigidbody.velocity.x);
        }
    }

    void UpdateRaycastOrigins()
    {
        Bounds bounds = collider.bounds;
        bounds.Expand(skinWidth * -2);

        raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
        raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
        raycastOrigins.topLeft = new Vector2(bounds.min.x, bounds.max.y);
        raycastOrigins.topRight = new Vector2(bounds.max.x, bounds.max.y);
    }

    void CalculateRaySpacing()
    {
        Bounds bounds = collider.bounds;
        bounds.Expand(skinWidth * -2);

        float boundsWidth = bounds.size.x;
        float boundsHeight = bounds.size.y;

        // The counts are fixed here, once, in Awake. For example, a 1-unit-tall collider gives
        // 0.97 / 0.25 = 3.88, which rounds to 4 rays spaced 0.97 / 3 ≈ 0.32 apart. The floor of 2
        // keeps the divisor below at least 1.
        horizontalRayCount = Mathf.Max(2, Mathf.RoundToInt(boundsHeight / dstBetweenRays));
        verticalRayCount = Mathf.Max(2, Mathf.RoundToInt(boundsWidth / dstBetweenRays));

        horizontalRaySpacing = bounds.size.y / (horizontalRayCount - 1);
        verticalRaySpacing = bounds.size.x / (verticalRayCount - 1);
    }

    void HorizontalCollisions(Vector2 velocity)
    {
        // Direction comes from faceDir rather than from this velocity, so at rest the probes keep
        // pointing the way the body last moved.
        float directionX = collisions.faceDir;
        float rayLength = skinWidth + skinWidth;

        for (int i = 0; i < horizontalRayCount; i ++)
        {

            Vector2 rayOrigin = (directionX == -1f) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            Debug.DrawRay(rayOrigin, Vector2.right * directionX * rayLength, Color.red);

            if (hit)
            {
                velocity.x = (hit.distance - skinWidth) * directionX;
                // Later rays then only count hits nearer than this one.
                rayLength = hit.distance;

                collisions.left = directionX == -1f;
                collisions.right = directionX == 1f;
            }
        }
    }

    void VerticalCollisions(Vector2 velocity)
    {
        // Zero vertical velocity counts as downward, so a resting body still probes the ground.
        float directionY = velocity.y > 0 ? 1 : -1;
        float rayLength = skinWidth + skinWidth;

        for (int i = 0; i < verticalRayCount; i ++)
        {
            Vector2 rayOrigin = (directionY == -1f) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
            // Origins shift by this step's horizontal displacement, so the rays probe under or
            // over where the box is heading.
            rayOrigin += Vector2.right * (verticalRaySpacing * i + velocity.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, collisionMask);

            Debug.DrawRay(rayOrigin, Vector2.up * directionY * rayLength, Color.red);

            if (hit)
            {
                velocity.y = (hit.distance - skinWidth) * directionY;

                rayLength = hit.distance;


                collisions.below = directionY == -1f;
                collisions.above = directionY == 1f;
            }
        }
    }

    public struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    [Serializable]
    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;

        /// <summary>
        /// Reset leaves this untouched; it is set from velocity in FixedUpdate and flipped by
        /// Player on a wall jump.
        /// </summary>
        public int faceDir;

        public void Reset()
        {
            above = below = false;
            left = right = false;
        }
    }
}
