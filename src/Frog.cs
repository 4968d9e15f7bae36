/*
 * Drives a hopping ground enemy on every physics step. Ground rays from HorizontalChecker and the
 * ahead flag from ForwardChecker decide when to turn, horizontal speed eases toward the facing
 * direction, and the frog jumps over low walls or when FieldDetector reports a target. Facing is
 * held only by the sign of localScale.x, which mirrors every ray, the jump and the walk speed.
 * Jump clears canJump until a delayed ResetJump sets it again.
 */
using UnityEngine;

[RequireComponent(typeof(ForwardChecker))]
[RequireComponent(typeof(HorizontalChecker))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(FieldDetector))]
[RequireComponent(typeof(FrogParticles))]
public class Frog : Enemy 
{
	public Vector2 jumpForce;

	private Rigidbody2D rigidbody2D;
	private FieldDetector fieldDetector;
	private FrogParticles frogParticles;
	private ForwardChecker forwardChecker;
	private HorizontalChecker horizontalChecker;
	private Signal signal;
	private float velocityXSmoothing;
	
	public float jumpReloadTime = 3f;
	public float moveVelocity = 3f;

	public Vector2 fallOffset;
	public float fallDistance;
	public float jumpForwardDistance;
	public float jumpUppDistance;
	public LayerMask layerMask;
	
	private bool canJump = true;
	private float accelerationTime = .2f;
	
	private void Awake ()
	{
		rigidbody2D = GetComponent<Rigidbody2D>();
		fieldDetector = GetComponent<FieldDetector>();
		frogParticles = GetComponent<FrogParticles>();
		forwardChecker = GetComponent<ForwardChecker>();
		horizontalChecker = GetComponent<HorizontalChecker>();
		signal = this.GetRequiredComponentInChildren<Signal>();
	}

	private void Start()
	{
		fieldDetector.OnTargetDetected += OnTargetDetected;
		fieldDetector.OnTargetMissed   += OnTargetMissed;
	}

	private void FixedUpdate()
	{
		// Obstacle jumps are tried only while all three ground rays hit, and they ignore canJump,
		// so only detection jumps wait for the reload.
		if(horizontalChecker.all)
		{
			if(CheckJump())
			{
				Jump();
			}
		}

		// Something ahead while grounded turns the frog. Otherwise, when the left ray hits but not
		// all rays do, a downward ray from fallOffset decides: if it hits nothing, the frog turns.
		if(forwardChecker.any && horizontalChecker.any)
		{
			Flip();
		}
		else if(horizontalChecker.left && !horizontalChecker.all)
		{
			if(!CheckFall())
			{
				Flip();
			}
		}

		if(horizontalChecker.any)
		{
			SetHorizontalVelocity(CalculateVelocity());
		}

		if(fieldDetector.detected && canJump)
		{
			Jump();
		}
	}

	public void OnTargetDetected(GameObject target)
	{
		signal.Detection();
	}

	public void OnTargetMissed(GameObject target)
	{
		signal.Miss(3);
	}
	
	void Jump ()
	{
		canJump = false;
		// The x part takes its sign from the facing: jumpForce (4, 8) with localScale.x of -1
		// gives a velocity of (-4, 8).
		rigidbody2D.velocity = new Vector2(jumpForce.x * transform.localScale.x, jumpForce.y);
		frogParticles.PlayTrailSmoke();

		if(horizontalChecker.all)
		{
			frogParticles.PlayGroundSmoke();
		}

		// Cancelling first leaves one pending ResetJump, so the reload counts from the latest
		// jump.
		CancelInvoke("ResetJump");
		Invoke("ResetJump", jumpReloadTime);
	}

	void ResetJump ()
	{
		canJump = true;
	}

	bool CheckJump ()
	{
		// Jumps only when a wall lies within jumpForwardDistance ahead while the ray straight up
		// and the diagonal to (jumpForwardDistance, jumpUppDistance) are clear; with 3 and 4 the
		// diagonal is 5 long.
		RaycastHit2D horizontalHit = Physics2D.Raycast(transform.position, transform.TransformVector(Vector2.right), jumpForwardDistance, layerMask);

		if(horizontalHit) 
		{
			RaycastHit2D uppHit = Physics2D.Raycast(transform.position, transform.TransformVector(Vector2.up), jumpUppDistance, layerMask);

			if(!uppHit)
			{
				float hipotenuse = Mathf.Sqrt(Mathf.Pow(jumpForwardDistance, 2) + Mathf.Pow(jumpUppDistance, 2));
				return !Physics2D.Raycast(transform.position, transform.TransformVector(new Vector2(jumpForwardDistance, jumpUppDistance).normalized), hipotenuse, layerMask);
			}
		}

		return false;
	}

	bool CheckFall ()
	{
		return  (bool)Physics2D.Raycast(transform.TransformPoint(fallOffset), transform.TransformVector(Vector2.down), fallDistance, layerMask);
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawRay(transform.TransformPoint(fallOffset), transform.TransformVector(Vector2.down) * fallDistance);
		Gizmos.DrawRay(transform.position, transform.TransformVector(Vector2.right) * jumpForwardDistance);
		Gizmos.DrawRay(transform.position, transform.TransformVector(Vector2.up) * jumpUppDistance);
		float hipotenuse = Mathf.Sqrt(Mathf.Pow(jumpForwardDistance, 2) + Mathf.Pow(jumpUppDistance, 2));
		Gizmos.DrawRay(transform.position, transform.TransformVector(new Vector2(jumpForwardDistance, jumpUppDistance).normalized) * hipotenuse);
	}

	void Flip ()
	{
		Vector3 localScale = transform.localScale;
		localScale.x = -localScale.x;
		transform.localScale = localScale;
	}

	
	void SetHorizontalVelocity (float x)
	{
		Vector2 velocity = rigidbody2D.velocity;
		velocity.x = x;
		rigidbody2D.velocity = velocity;
	}

	float CalculateVelocity ()
	{
		// The target keeps the scale's sign and size, so localScale.x of -2 with moveVelocity 3
		// aims for -6; velocityXSmoothing carries SmoothDamp's rate between steps.
		var targetVelocityX = transform.localScale.x * moveVelocity;
		return Mathf.SmoothDamp(rigidbody2D.velocity.x, targetVelocityX, ref velocityXSmoothing, accelerationTime);
	}
}
