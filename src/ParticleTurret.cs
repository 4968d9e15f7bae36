/*
 * Aims a particle gun at the detected target each frame and fires through ParticleLauncher when
 * the target lies within half of maxAttackAngle. Losing the target locks the gun for half the
 * launcher's reload time before Signal shows a miss, and a new detection cancels that. While the
 * gun stays locked with no target, it does not turn back to world up.
 */
using UnityEngine;
using System.Collections;

public class ParticleTurret : MonoBehaviour 
{
	[SerializeField]
	protected Transform gun;

	/// <summary>
	/// Serialized, so a turret can start locked until its first detection.
	/// </summary>
	[SerializeField]
	protected bool gunLocked;

	[SerializeField]
	protected float rotationSpeed = 60;

	[SerializeField]
	protected float maxAttackAngle = 30;

	private Vector3 velocity;
	
	protected DetectorBase detector;
	protected Signal signal;
	protected ParticleLauncher particleLauncher;
	

	private void Awake ()
	{
		detector = GetComponent<DetectorBase>();
		particleLauncher = this.GetRequiredComponentInChildren<ParticleLauncher>();
		signal = this.GetRequiredComponentInChildren<Signal>();
	}

	private void Start()
	{
		detector.OnTargetDetected += OnTargetDetected;
		detector.OnTargetMissed += OnTargetMissed;
	}

	private void Update()
	{
		if(detector.detected)
		{
			var direction = detector.target.transform.position - gun.position;

			if(!gunLocked)
			{
				var targetDirection = Quaternion.LookRotation(Vector3.forward, direction);
				gun.rotation = Quaternion.RotateTowards(gun.rotation, targetDirection, rotationSpeed * Time.deltaTime);  
			}

			// The default maxAttackAngle of 30 fires only within 15 degrees of the gun's up axis.
			if(!gunLocked && particleLauncher.isReady && Vector2.Angle(direction, gun.TransformDirection(Vector3.up)) < maxAttackAngle/2)
			{
				StartCoroutine("AttackIteration");
			}
		}
		else if(!gunLocked)
		{
			var targetDirection = Quaternion.LookRotation(Vector3.forward, Vector3.up);
			gun.rotation = Quaternion.RotateTowards(gun.rotation, targetDirection, rotationSpeed * Time.deltaTime);
		}
	}

	private void OnTargetDetected(GameObject o)
	{
		signal.Detection();
		gunLocked = false;
		CancelInvoke("UnlockGun");
	}

	private void OnTargetMissed(GameObject o)
	{
		gunLocked = true;
		// With a reloadTime of 3, the gun stays locked for 1.5 s after the target leaves.
		Invoke("UnlockGun", particleLauncher.reloadTime / 2);
	}

	private void UnlockGun()
	{
		signal.Miss();
		gunLocked = false;
	}

	protected IEnumerator AttackIteration()
	{
		// Locking first stops aiming and prevents overlapping iterations; the launcher ignores a
		// Launch while it reloads.
		gunLocked = true;
		yield return new WaitForSeconds(0.25f);

		if(!detector.detected)
		{
			gunLocked = false;
			yield break;
		}

		particleLauncher.Launch();

		yield return new WaitForSeconds(0.25f);
		gunLocked = false;
	}
}
