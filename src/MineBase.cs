/*
 * Base for a detonating enemy: Activate schedules detonation after explodeDelay, Deactivate
 * cancels a pending one, and ActivateImmidiatly calls the subclass's OnDetonated at most once.
 * Subclasses use ApplyDamage to hit each explosionMask collider within explodeRadius that has no
 * obstacleMask collider on the straight line to it.
 */
using UnityEngine;

[RequireComponent(typeof(DamageDealer))]
public abstract class MineBase : Enemy 
{
    [SerializeField] protected float explodeRadius = 3f;
    [SerializeField] protected float explodeDelay = 1f;

	[SerializeField] public LayerMask explosionMask;
	[SerializeField] public LayerMask obstacleMask;

	private  DamageDealer damageDealer;

	public bool isDetonated { get; private set; }

    protected virtual void Awake()
    {
        damageDealer = GetComponent<DamageDealer>();
    }

    public void ActivateImmidiatly()
    {
        // isDetonated is set after this check, so any later call, delayed or direct, does nothing.
        if (!isDetonated)
            OnDetonated();

        isDetonated = true;
    }

    public void Activate()
    {
        Invoke(nameof(ActivateImmidiatly), explodeDelay);
    }

    public virtual void Deactivate()
    {
        CancelInvoke(nameof(ActivateImmidiatly));
    }
    
    protected abstract void OnDetonated();

    protected void ApplyDamage()
    {
        var hitColliders = Physics2D.OverlapCircleAll(transform.position, explodeRadius, explosionMask);

        foreach (var h in hitColliders)
        {
            var dir = h.transform.position - transform.position;
            var dist = Vector3.Distance(transform.position, h.transform.position);

            // The ray runs to the collider's transform position, not its edge. With explodeRadius
            // 3, a target whose shape overlaps the circle but whose pivot is 3.5 away behind a
            // wall is spared.
            if (!Physics2D.Raycast(transform.position, dir, dist, obstacleMask))
            {
                damageDealer.ApplyDamage(h.attachedRigidbody);
            }
        }
    }

	/// <summary>
	/// Same as above, but centred on a given point instead of this mine's position.
	/// </summary>
	protected void ApplyDamage(Vector3 pos)
	{
		var hitColliders = Physics2D.OverlapCircleAll(pos, explodeRadius, explosionMask);

        foreach (var h in hitColliders)
        {
            var dir = h.transform.position - pos;
            var dist = Vector3.Distance(pos, h.transform.position);

            if (!Physics2D.Raycast(pos, dir, dist, obstacleMask))
            {
                damageDealer.ApplyDamage(h.attachedRigidbody);
            }
        }
	}
}
