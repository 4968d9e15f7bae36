/*
 * Apply edits GameManager's settings object in place before saving and raising the event, so every
 * reader of that object sees the change at once.
 */
using UnityEngine;

/// <summary>
/// Shows the saved settings on its toggles; a click writes the setting, saves and tells the
/// listeners of OnSettingsUpdated.
/// </summary>
public class SettingsPanel : MonoBehaviour
{
    [SerializeField] private Toggle music;
    [SerializeField] private Toggle sound;
    [SerializeField] private Toggle distortion;
    [SerializeField] private Toggle skinEffects;

    private void Start()
    {
        SettingsData settings = GameManager.Data.settings;
        // A volume counts as on above 0; toggling writes 1 or 0, so a saved 0.5 shows on and
        // becomes 1 after off then on.
        music.SetState(settings.music > 0);
        sound.SetState(settings.sound > 0);
        distortion.SetState(settings.distortion);
        skinEffects.SetState(settings.skinEffects);

        // Listeners are added after the states are set, so the initial SetState calls cannot reach
        // Apply and save.
        music.StateChanged.AddListener(state => Apply(s => s.music = state ? 1 : 0));
        sound.StateChanged.AddListener(state => Apply(s => s.sound = state ? 1 : 0));
        distortion.StateChanged.AddListener(state => Apply(s => s.distortion = state));
        skinEffects.StateChanged.AddListener(state => Apply(s => s.skinEffects = state));
    }

    private void Apply(System.Action<SettingsData> change)
    {
        change(GameManager.Data.settings);
        ISSingleton<GameManager>.Instance.Save();
        Messenger.Invoke(Events.OnSettingsUpdated);
    }
}
