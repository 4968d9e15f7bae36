using Newtonsoft.Json;

/// <summary>
/// Volumes from 0 to 1, and the screen effects switched on or off.
/// </summary>
[System.Serializable]
public class SettingsData
{
    [JsonProperty("music")]
    public float music;

    [JsonProperty("sound")]
    public float sound;

    [JsonProperty("distortion")]
    public bool distortion;

    [JsonProperty("skinEffects")]
    public bool skinEffects;
}
