/*
 * Plays the slider's serialized ground smoke particle system.
 */
using UnityEngine;

public class MissileSliderParticles : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem groundSmokeParticle;

	public void PlayGroundSmoke()
	{
		groundSmokeParticle.Play();
	}
}
