/*
 * A mine that arms when its detector sees a target. On detonation it swaps its sprite and starts a
 * coroutine that plays the bomb particles and waits detonationDelay. It then shakes the camera,
 * turns active, freezes the particles and links them in pairs through bombConnector. Half a second
 * later it turns passive and clears them.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RayDetector))]
[RequireComponent(typeof(SpriteSwitcher))]
public class UpsideBomb : MineBase
{
	public BombConnector bombConnector;
	public ParticleSystem bombs;
	public float detonationDelay = 3;

	private ParticleSystem.Particle[] particles;
	private DetectorBase detector;
	private SpriteSwitcher spriteSwitcher;

	private void Awake()
	{
		spriteSwitcher = GetComponent<SpriteSwitcher>();
		detector = GetComponent<DetectorBase>();
	}

	private void Start()
	{
		particles = new ParticleSystem.Particle[bombs.main.maxParticles];
		detector.OnTargetDetected += OnTargetDetected;
	}

	private IEnumerator Explose()
	{
		bombs.Play();
		yield return new WaitForSeconds(detonationDelay);
		CameraFollow.sceneInstance.Shake(0.75f);
		SetState(EnemyState.Active);

        var main = bombs.main;
		// Zero simulation speed freezes the particles, so the positions read next stay put while
		// they are linked.
		main.simulationSpeed = 0;
		
		var count = bombs.GetParticles(particles);
		
		// Pairs are (0,1), (2,3) and so on; with an odd count the last particle stays unpaired.
		for (int i = 1; i < count; i+=2)
		{
			bombConnector.Connect(particles[i].position, particles[i - 1].position, Root.transform);
		}

		yield return new WaitForSeconds(0.5f);
		SetState(EnemyState.Passive);
		bombs.Clear();
	}

	protected override void OnDetonated()
	{
		StartCoroutine("Explose");
		spriteSwitcher.Switch();
	}

	private void OnTargetDetected(GameObject target)
	{
		Activate();
	}
}
