/*
 * Patrols a hovering enemy that fires homing missiles. The turning and speed easing follow the
 * frog's patrol rules, but any left-only ground contact turns it without a fall probe. Detection
 * events store the target and recolour Signal. While the target is seen and the launcher is ready,
 * AttackIteration stops movement and hover for 0.5 s, launches a missile aimed at the stored
 * target, then resumes after another second.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ForwardChecker))]
[RequireComponent(typeof(HorizontalChecker))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(FieldDetector))]
[RequireComponent(typeof(GravityPillow))]
[RequireComponent(typeof(MissileSliderParticles))]
public class MissileSlider : Enemy
{
	private Rigidbody2D rigidbody2D;
	private FieldDetector fieldDetector;
	private Signal signal;
	private BulletLauncher bulletLauncher; 
	private GravityPillow gravityPillow;
	private MissileSliderParticles missileSliderParticles;
	private ForwardChecker forwardChecker;
	private HorizontalChecker horizontalChecker;
	private float velocityXSmoothing;
	/// <summary>
	/// Set by OnTargetDetected and cleared by OnTargetMissed; the attack reads it after its first
	/// wait.
	/// </summary>
	private Transform target;
    
	public float moveVelocity = 3f;

	private float accelerationTime = .2f;

	private bool canMove = true;

	private void Awake()
	{
		rigidbody2D = GetComponent<Rigidbody2D>();
		fieldDetector = GetComponent<FieldDetector>();
		gravityPillow = GetComponent<GravityPillow>();
		missileSliderParticles = GetComponent<MissileSliderParticles>();

		forwardChecker = GetComponent<ForwardChecker>();
		horizontalChecker = GetComponent<HorizontalChecker>();
		signal = this.GetRequiredComponentInChildren<Signal>();
		bulletLauncher = this.GetRequiredComponentInChildren<BulletLauncher>();
	}

	private void Start()
	{
		fieldDetector.OnTargetDetected += OnTargetDetected;
		fieldDetector.OnTargetMissed += OnTargetMissed;
	}

	private void FixedUpdate()
	{
		// Turning is checked even while canMove is false, so the slider can still face about
		// during an attack.
		if((forwardChecker.any && horizontalChecker.any) || (horizontalChecker.left && !horizontalChecker.all))
		{
			Flip();
		}

		// While canMove is false, the horizontal velocity is left as it is rather than eased.
		if(horizontalChecker.any && canMove)
		{
			SetHorizontalVelocity(CalculateVelocity());
		}

		// canMove doubles as the attack lock: AttackIteration clears it at once, so no second
		// attack starts until this one ends.
		if(canMove && fieldDetector.detected && bulletLauncher.isReady)
		{
			StartCoroutine("AttackIteration");   
		}
	}

	public IEnumerator AttackIteration()
	{
		// With the GravityPillow disabled, no repulsion acts while the slider aims and fires.
		gravityPillow.enabled = false;
		canMove = false;
		yield return new WaitForSeconds(0.5f);

		//player pass
		if(target == null)
		{
			gravityPillow.enabled = true;
			canMove = true;
			yield break;
		}

		GameObject homingMissile = bulletLauncher.Launch();

		// The target is handed over, and smoke played, only when the launched object has a
		// HomingMissile component.
		if(homingMissile != null)
		{
			HomingMissile homingMissileComponent = homingMissile.GetComponent<HomingMissile>();

			if(homingMissileComponent != null)
			{
				homingMissileComponent.target = target;
				missileSliderParticles.PlayGroundSmoke();
			}
		}

		yield return new WaitForSeconds(1);

		gravityPillow.enabled = true;
		canMove = true;
	}

	public void OnTargetDetected(GameObject o)
	{
		signal.Detection();
		target = o.transform;
	}

	public void OnTargetMissed(GameObject o)
	{
		signal.Miss();
		target = null;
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
		var targetVelocityX = transform.localScale.x * moveVelocity;
		return Mathf.SmoothDamp(rigidbody2D.velocity.x, targetVelocityX, ref velocityXSmoothing, accelerationTime);
	}
}
