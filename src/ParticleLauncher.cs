/*
 * Fires a particle burst and then blocks further launches for reloadTime. It raises an event on
 * each shot and on each finished reload.
 */
using UnityEngine;
using System.Collections;

public class ParticleLauncher : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem bulletParticle;
	
	[SerializeField]
	public float reloadTime = 3;
	private bool canLaunch = true;
	public bool isReady
	{
		get {return canLaunch;}
	}

	/// <summary>
	/// Empty default delegates let both events be raised with no subscribers.
	/// </summary>
	public event System.Action OnLauncherShoot = delegate{};
	public event System.Action OnLauncherReloaded = delegate{};

	void OnEnable()
	{
		// Enabling the launcher marks it ready again, whatever any earlier reload was doing.
		canLaunch = true;
	}

	public void Launch()
	{
		if(!canLaunch) return;

		bulletParticle.Play();
		OnLauncherShoot();
		StartCoroutine("Reload", reloadTime);
	}

	IEnumerator Reload(float time)
	{
		canLaunch = false;
		yield return new WaitForSeconds(time);
		OnLauncherReloaded();
		canLaunch = true;
	}
}
