/*
 * Adds feedback to an enemy: when its child damage dealer reports applied damage, the scene camera
 * shakes with strength 0.75 and the attack particle system plays, while detection is subscribed to
 * but has no effect.
 */
using UnityEngine;

[RequireComponent(typeof(DetectorBase))]
public class BadHeadParticles : MonoBehaviour 
{
	public ParticleSystem attackParticle;
	public ParticleSystem detectedParticle;

	private DetectorBase detector;
	private DamageDealer damageDealer;

    void Awake () 
    {
        detector = GetComponent<DetectorBase>();
        detector.OnTargetDetected += OnTargetDetected;
		damageDealer = this.GetRequiredComponentInChildren<DamageDealer>();
		damageDealer.OnDamageApplied += OnDamageApplied;
    }

	void OnTargetDetected(GameObject t)
	{

	}

	void OnDamageApplied()
	{
		SceneSingleton<CameraFollow>.sceneInstance.Shake(.75f);
		attackParticle.Play();
	}
}
