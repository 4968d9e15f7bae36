/*
 * Flies a missile forward along its up axis toward target, steering through angular velocity. It
 * explodes on a detection after combatDelay has passed, or after autoExplosionTime in any case.
 * The explosion damages every collider in explodeRadius that has no obstacle in between, shakes
 * the camera, plays an explosion effect and destroys the missile. A trail particle follows it in
 * world space.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CircleDetector))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(DamageDealer))]
public class HomingMissile : MonoBehaviour, ITarget
{
	[SerializeField]
	private LayerMask explosionMask;

	[SerializeField]
	private LayerMask obstacleMask;

	[SerializeField]
	private float speed = 5;

	[SerializeField]
	private float rotatingSpeed = 200;

	[SerializeField]
	private float autoExplosionTime = 5;

	[SerializeField]
	private float explodeRadius = 3;

	[SerializeField]
	private ParticleSystem trailParticlePrefab;

	[SerializeField]
	private float combatDelay = 0.25f;

	private bool isCombat;
	private ParticleSystem trainParticle;
	private Rigidbody2D rigidbody2D;
	private DetectorBase detector;
	private DamageDealer damageDealer;

	public Transform target { get; set; }

	private void Awake()
	{
		rigidbody2D = GetComponent<Rigidbody2D>();
		detector = GetComponent<DetectorBase>();
		damageDealer = GetComponent<DamageDealer>();
	}

	private void Start ()
	{
		detector.OnTargetDetected += OnTargetDetected;
		// The trail is parented to Root.transform rather than the missile, so it outlives
		// Destroy(gameObject), and Stop only halts its emission.
		trainParticle = Instantiate(trailParticlePrefab, transform.position, transform.rotation, Root.transform);
		StartCoroutine("DelayedDetonate", autoExplosionTime);
		StartCoroutine("Combat", combatDelay);
	}

	private void FixedUpdate()
	{
		trainParticle.transform.position = transform.position;

		if(target == null)
		{
			// Without a target, spin stops and the last velocity is kept.
			rigidbody2D.angularVelocity = 0;
			return;
		}

		Vector2 direction = (Vector2)(transform.position - target.position);
		direction.Normalize();

		// direction points from the target to the missile, so the cross product's z is zero when
		// the nose faces the target straight on; its sign picks the turning direction.
		float rotateAmount = Vector3.Cross(direction, transform.up).z;
		rigidbody2D.angularVelocity = rotatingSpeed * rotateAmount;
		rigidbody2D.velocity = transform.up * speed;
	}

	private void OnTargetDetected(GameObject o)
	{
		// Detections during the first combatDelay seconds after Start are ignored.
		if(isCombat)
		{
			Detonate();
		}
	}

	private IEnumerator Combat(float delay)
	{
		yield return new WaitForSeconds(delay);

		isCombat = true;
	}

	private void Detonate()
	{
		SceneSingleton<CameraFollow>.sceneInstance.Shake(0.75f);

		Collider2D[] explosionHitList = Physics2D.OverlapCircleAll(transform.position, explodeRadius, explosionMask);

		foreach(Collider2D hit in explosionHitList) 
		{
			Vector3 direction = hit.transform.position - transform.position; 
			float distance = Vector3.Distance(transform.position, hit.transform.position); 

			// A collider counts as hit only if the line from the blast centre to its transform
			// crosses no obstacleMask collider.
			bool hasColided = Physics2D.Raycast(transform.position, direction, distance, obstacleMask);

			if(!hasColided)
			{
				damageDealer.ApplyDamage(hit.attachedRigidbody);
			}              
		} 

		trainParticle.Stop();
		SceneSingleton<SceneEffects>.sceneInstance.PlayExplosion(transform.position);
		Destroy(gameObject);
	}

	private IEnumerator DelayedDetonate(float delay)
	{
		yield return new WaitForSeconds(delay);
		Detonate();
	}
}
