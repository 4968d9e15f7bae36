/*
 * Keeps the Distortion effect's enabled state in step with the distortion flag in the game
 * settings, applying it at wake-up and again on each OnSettingsUpdated message it receives.
 */
using UnityEngine;

[RequireComponent(typeof(Distortion))]
public class DistortionController : MonoBehaviour 
{
    private Distortion distortion;

    void Awake () 
    {
        Messenger.RegisterAll (this);

		distortion = GetComponent<Distortion>();
		OnSettingsUpdated();
    }

	[Messenger.Handler(Events.OnSettingsUpdated)]
	void OnSettingsUpdated()
	{
		distortion.enabled = GameManager.Data.settings.distortion;
	}
}
