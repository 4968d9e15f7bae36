/*
 * Tracks the player's health and shocks the player on energy damage. At zero or below the player
 * dies once: a global OnPlayerDied message goes out first, then the OnDie listeners run, then the
 * object is destroyed.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Player))]
public class PlayerHealth : MonoBehaviour, IHealth
{
    [SerializeField] private int maxHealth;

    private int currentHealth;
    private bool dead;

    private Player player;

    void Awake()
    {
        player = GetComponent<Player>();
    }

    void Start()
    {
        currentHealth = maxHealth;
    }

    public int Health
    {
        get
        {
            return currentHealth;
        }
    }

    public void ApplyDamage(int damage, DamageType damageType)
    {
        currentHealth -= damage;

        if (damageType == DamageType.Energy)
        {
            player.Shock();
        }

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    public void Die()
    {
        // Guards against repeat deaths from damage that arrives after health is already at or
        // below zero.
        if (dead) return;
        dead = true;
        Messenger.Invoke(Events.OnPlayerDied);
        OnDie();
        Destroy(gameObject);
    }

    /// <summary>
    /// The empty default handler lets OnDie be invoked without subscribers.
    /// </summary>
    public event Action OnDie = () => {};
}
