/*
 * Casts three downward rays each physics step, from offset and from offset shifted by
 * ±horizontalSeparation/2 along local x. Each hit sets right, left and center, and distance keeps
 * the nearest hit.
 */
using UnityEngine;

public class HorizontalChecker : MonoBehaviour 
{
	public bool right;
	public bool left;
	public bool center;

	/// <summary>
	/// Holds float.MaxValue when no ray hits, so read it only when any is true.
	/// </summary>
	[HideInInspector]
	public float distance;

	[SerializeField]
	private Vector2 offset;

	[SerializeField]
	private float rayLength;

	[SerializeField]
	private float horizontalSeparation;

	[SerializeField]
	private LayerMask collisionMask;

	public bool all
	{
		get {return right && left && center;}
	}

	public bool any 
	{
		get {return right || left || center;}
	}

	public float RayLength
	{
		get {return rayLength;}
	}

	private void FixedUpdate()
	{
		// Flags are cleared first so that each step reports only the current hits.
		right = left = center = false;

		// Positions are in local space and mirror with localScale.x. With a separation of 1 and an
		// offset of (0, -0.5), the rays start at (-0.5, -0.5), (0, -0.5) and (0.5, -0.5).
		Vector3 leftPosition   = transform.TransformPoint(new Vector2(-horizontalSeparation/2, 0) + offset);
		Vector3 centerPosition = transform.TransformPoint(offset);
		Vector3 rightPosition  = transform.TransformPoint(new Vector2(horizontalSeparation/2, 0) + offset);

		RaycastHit2D leftRay   = Physics2D.Raycast(leftPosition,   transform.TransformVector(Vector2.down), rayLength, collisionMask);
		RaycastHit2D centerRay = Physics2D.Raycast(centerPosition, transform.TransformVector(Vector2.down), rayLength, collisionMask);
		RaycastHit2D rightRay  = Physics2D.Raycast(rightPosition,  transform.TransformVector(Vector2.down), rayLength, collisionMask);

		left   = (bool)leftRay;
		center = (bool)centerRay;
		right  = (bool)rightRay;

		distance = float.MaxValue;

		// Each check needs its own hit flag, because a missed ray reports a distance of zero,
		// which would otherwise win the minimum.
		if(left && distance > leftRay.distance)
		{
			distance = leftRay.distance;
		}

		if(center && distance > centerRay.distance)
		{
			distance = centerRay.distance;
		}

		if(right && distance > rightRay.distance)
		{
			distance = rightRay.distance;
		}
	}

	private void OnDrawGizmosSelected()
	{
		Vector3 leftPosition   = transform.TransformPoint(new Vector2(-horizontalSeparation/2, 0) + offset);
		Vector3 centerPosition = transform.TransformPoint(offset);
		Vector3 rightPosition  = transform.TransformPoint(new Vector2(horizontalSeparation/2, 0) + offset);

		Gizmos.color = Color.red;
		Gizmos.DrawRay(leftPosition,   transform.TransformVector(Vector2.down) * rayLength);
		Gizmos.DrawRay(centerPosition, transform.TransformVector(Vector2.down) * rayLength);
		Gizmos.DrawRay(rightPosition,  transform.TransformVector(Vector2.down) * rayLength);
	}
}
