/*
 * Plays particle effects for player events: blood through the scene effects on death, and a burst
 * for each state, chosen from the previous and new state that Player reports. Every particle slot
 * may be left empty in the inspector, since each use is null-checked. Running, Falling and Sliding
 * play nothing.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerHealth))]
[RequireComponent(typeof(Player))]
public class PlayerParticles : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem wallParticle;
    [SerializeField]
    private ParticleSystem airParticle;
    [SerializeField]
    private ParticleSystem groundParticle;

    PlayerHealth playerHealth;
    Player player;

    void Awake()
    {
        playerHealth = GetComponent<PlayerHealth>();
        player = GetComponent<Player>();
    }

    void Start()
    {
        playerHealth.OnDie += OnDie;
        player.onStateChanged += OnStateChanged;
    }

    void OnDie()
    {
        SceneEffects.sceneInstance.PlayBlood(transform.position);
    }

    void OnStateChanged(PlayerState last, PlayerState next)
    {
        switch (next)
        {
            case PlayerState.Standing:
                if (groundParticle != null)
                {
                    // Only a landing, from Falling to Standing, raises ground particles; standing
                    // from any other state does not.
                    if (last == PlayerState.Falling)
                    {
                        groundParticle.Play();
                    }
                }

                break;
            case PlayerState.Jumping:
                if (airParticle != null)
                {
                    airParticle.Play();
                }
                
                break;
            case PlayerState.WallJumping:
                if (wallParticle != null)
                {
                    wallParticle.Play();
                }
                
                break;
            // A running ground jump also reports SecondJumping, so both jump states share the air
            // particle.
            case PlayerState.SecondJumping:
                if (airParticle != null)
                {
                    airParticle.Play();
                }
                
                break;
        }

    }
}
