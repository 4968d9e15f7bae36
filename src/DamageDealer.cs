using System;
using UnityEngine;

/// <summary>
/// Hurts the health on a body: when asked, or when the body enters this object's trigger.
/// </summary>
public class DamageDealer : MonoBehaviour
{
    public event Action OnDamageApplied = delegate { };

    [SerializeField] private int damage = 1;
    [SerializeField] private DamageType damageType;

    /// <summary>
    /// A null body, or one without health, is left alone.
    /// </summary>
    public void ApplyDamage(Rigidbody2D body)
    {
        if (body == null)
        {
            return;
        }

        var health = body.GetComponent<IHealth>();
        if (health == null)
        {
            return;
        }

        health.ApplyDamage(damage, damageType);
        OnDamageApplied();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        ApplyDamage(other.attachedRigidbody);
    }
}
