/*
 * When its EnemyHealth reports death, this destructible box disables its hitbox and arms itself
 * through MineBase. On detonation it pushes nearby bodies away, calls ApplyDamage, destroys itself
 * and plays an explosion at its position.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(EnemyHealth))]
public class ExplosionBox : MineBase
{
	private EnemyHealth enemyHealth;
	[SerializeField] private Collider2D hitbox;
	[SerializeField] private LayerMask repulsionMask;
	[SerializeField] private float repulsionRadius = 5;
	[SerializeField] private float repulsionForce = 5;

	protected override void Awake()
	{
		base.Awake();
		enemyHealth = GetComponent<EnemyHealth>();
		enemyHealth.OnDie += OnDie;
	}

	private void OnDie()
	{
		hitbox.enabled = false;
		Activate();
	}

	protected override void OnDetonated()
	{
		ApplyForce();
		ApplyDamage();
		Destroy(gameObject);
		// Destroy only takes effect after the current frame, so transform.position can still be
		// read here.
		SceneEffects.sceneInstance.PlayExplosion(transform.position);
	}

	private void ApplyForce()
	{
		var objsInRepulsionRadius = Physics2D.OverlapCircleAll(transform.position, repulsionRadius, repulsionMask);

		foreach (var item in objsInRepulsionRadius)
		{
			var distance = Vector3.Distance(transform.position, item.transform.position);
			// Push strength falls off linearly with distance: with radius 5 and force 5, a body 2
			// units away gets 5 * (1 - 2/5) = 3.
			var power = repulsionForce * (1f - distance / repulsionRadius);
			item.attachedRigidbody.AddForce(power * (item.transform.position - transform.position).normalized, ForceMode2D.Impulse);
		}
	}
}
