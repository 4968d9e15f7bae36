/*
 * Aims a missile launcher at the detected target and fires when the gun points near enough to it.
 * With no target, the launcher turns back to world up. AttackIteration locks the gun for two 0.25
 * s waits around a launch, and the launched object gets the gun's rotation plus the target when it
 * is a HomingMissile.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CircleDetector))]
public class LauncherTurret : Enemy 
{
	[SerializeField]
	protected Transform gun;

	[SerializeField]
	protected float rotationSpeed = 60;

	[SerializeField]
	protected float maxAttackAngle = 30;
	
	protected DetectorBase detector;
	protected Signal signal;
	protected BulletLauncher bulletLauncher;
	protected bool gunLocked;

	private void Awake ()
	{
		detector = GetComponent<DetectorBase>();
		bulletLauncher = this.GetRequiredComponentInChildren<BulletLauncher>();
		signal = this.GetRequiredComponentInChildren<Signal>();
	}

	private void Start()
	{
		detector.OnTargetDetected += OnTargetDetected;
		detector.OnTargetMissed += OnTargetMissed;
	}

	private void FixedUpdate()
	{
		if(detector.detected)
		{
			var direction = detector.target.transform.position - gun.position;

			if(!gunLocked)
			{
				var targetDirection = Quaternion.LookRotation(Vector3.forward, direction);
				// Time.deltaTime inside FixedUpdate gives the fixed step, so turning is limited to
				// rotationSpeed degrees per second.
				gun.rotation = Quaternion.RotateTowards(gun.rotation, targetDirection, rotationSpeed * Time.deltaTime);  
			}

			// Fires only within half of maxAttackAngle on either side of the gun's up axis, so the
			// default of 30 allows 15 degrees.
			if(!gunLocked && bulletLauncher.isReady && Vector2.Angle(direction, gun.TransformDirection(Vector3.up)) < maxAttackAngle/2)
			{
				StartCoroutine("AttackIteration");
			}
		}
		else
		{
			var targetDirection = Quaternion.LookRotation(Vector3.forward, Vector3.up);
			gun.rotation = Quaternion.RotateTowards(gun.rotation, targetDirection, rotationSpeed * Time.deltaTime);
		}
	}

	private void OnTargetDetected(GameObject o)
	{
		signal.Detection();
	}

	private void OnTargetMissed(GameObject o)
	{
		signal.Miss();
	}

	protected void PrepareBullet(GameObject bullet)
	{
		HomingMissile homingMissile = bullet.GetComponent<HomingMissile>();
		if(homingMissile != null)
		{
			homingMissile.target = detector.target.transform;
		}

		bullet.transform.rotation = gun.rotation;
	}

	protected IEnumerator AttackIteration()
	{
		// Locking first stops the aiming and keeps FixedUpdate from starting another iteration
		// while this one waits.
		gunLocked = true;
		yield return new WaitForSeconds(0.25f);

		// A target lost during the wait aborts without firing.
		if(!detector.detected)
		{
			gunLocked = false;
			yield break;
		}

		GameObject bullet = bulletLauncher.Launch();

		if(bullet != null)
		{
			PrepareBullet(bullet);
		}

		yield return new WaitForSeconds(0.25f);
		gunLocked = false;
	}
}
