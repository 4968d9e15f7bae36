/*
 * Pushes a grounded body upward with a force that grows as the ground gets closer, then damps its
 * vertical speed on each physics step.
 */
using UnityEngine;

[RequireComponent(typeof(HorizontalChecker))]
[RequireComponent(typeof(Rigidbody2D))]
public class GravityPillow : MonoBehaviour 
{
	[SerializeField]
	private float repulsion;

	private Rigidbody2D rigidbody2D;
	private HorizontalChecker horizontalChecker;

	private void Awake()
	{
		rigidbody2D = GetComponent<Rigidbody2D>();
		horizontalChecker = GetComponent<HorizontalChecker>();
	}

	private void Start () 
	{

	}

	private void FixedUpdate () 
	{
		ApplyRepusion();
	}

	private void ApplyRepusion()
	{
		if(horizontalChecker.any)
		{
			// With repulsion 10, a nearest hit at 0.5 and a RayLength of 2, the impulse is 10 ×
			// 0.75 = 7.5 upward.
			rigidbody2D.AddForce( repulsion * Vector2.up * ( 1- (horizontalChecker.distance / horizontalChecker.RayLength) ), ForceMode2D.Impulse);

			Vector2 velocity = rigidbody2D.velocity;
			velocity.y = Mathf.Lerp(velocity.y, 0, 0.075f);
			rigidbody2D.velocity = velocity;
		}
	}
}
