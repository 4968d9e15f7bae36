/*
 * Health component that starts at maxHealth, subtracts damage and dies once health reaches zero or
 * below. Dying raises OnDie, shakes the camera and plays a big explosion. It then optionally
 * destroys the object and broadcasts the enemy-died message.
 */
using UnityEngine;

public class EnemyHealth : MonoBehaviour, IHealth
{
    public event System.Action OnDie = delegate {};

    [SerializeField] private int maxHealth;
    [SerializeField] private bool sendEvent;
    [SerializeField] private bool destoyOnDie = true;

    private int currentHealth;
    private bool dead;

    void Start()
    {
        currentHealth = maxHealth;
    }

    public int Health => currentHealth;

    public void ApplyDamage(int damage, DamageType damageType)
    {
        // Damage is not clamped; health may go negative, but Die runs only once.
        currentHealth -= damage;

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    public void Die()
    {
        // The flag keeps later hits from repeating the death effects and event, which matters when
        // destroy-on-die is off and the object stays alive.
        if (dead) return;
        dead = true;
        OnDie();
        SceneSingleton<CameraFollow>.sceneInstance.Shake(0.75f);
        SceneSingleton<SceneEffects>.sceneInstance.PlayBigExplosion(transform.position);

        if (destoyOnDie)
        {
            Destroy(gameObject);
        }

        if (sendEvent)
        {
            Messenger.Invoke(Events.OnEnemyDied);
        }
    }
}
