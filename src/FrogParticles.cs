/*
 * Holds the frog's trail and ground smoke particle systems and plays each one on request.
 */
using UnityEngine;

public class FrogParticles : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem trailSmokeParticle;

	[SerializeField]
	private ParticleSystem groundSmokeParticle;

	public void PlayTrailSmoke()
	{
		trailSmokeParticle.Play();
	}

	public void PlayGroundSmoke()
	{
		groundSmokeParticle.Play();
	}
}
