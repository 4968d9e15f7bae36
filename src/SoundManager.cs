/*
 * Sources register with a type and at once take the volume for that type; each change of either
 * global volume reapplies both to every live source. The volumes start at 1 and follow the saved
 * settings only when OnSettingsUpdated runs, and Awake hands this object to Messenger.RegisterAll.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the registered audio sources at the global volume of their type.
/// </summary>
public class SoundManager : ISSingleton<SoundManager>
{
    /// <summary>
    /// A source registered twice is kept twice and simply set twice.
    /// </summary>
    private readonly List<KeyValuePair<AudioSource, AudioType>> sources = new List<KeyValuePair<AudioSource, AudioType>>();
    private float musicVolume = 1;
    private float soundsVolume = 1;

    public float globalMusicVolume
    {
        get { return musicVolume; }
        set
        {
            musicVolume = value;
            UpdateVolumes();
        }
    }

    public float globalSoundsVolume
    {
        get { return soundsVolume; }
        set
        {
            soundsVolume = value;
            UpdateVolumes();
        }
    }

    private void Awake()
    {
        Messenger.RegisterAll(this);
    }

    public void RegisterAudio(AudioSource source, AudioType type)
    {
        sources.Add(new KeyValuePair<AudioSource, AudioType>(source, type));
        UpdateVolumes();
    }

    /// <summary>
    /// Sources destroyed with their scene are dropped here.
    /// </summary>
    private void UpdateVolumes()
    {
        sources.RemoveAll(pair => pair.Key == null);
        foreach (var pair in sources)
        {
            pair.Key.volume = pair.Value == AudioType.Music ? musicVolume : soundsVolume;
        }
    }

    [Messenger.Handler(Events.OnSettingsUpdated)]
    private void OnSettingsUpdated()
    {
        // Each assignment runs UpdateVolumes, so one event walks the sources twice.
        globalMusicVolume = GameManager.Data.settings.music;
        globalSoundsVolume = GameManager.Data.settings.sound;
    }
}
