using Newtonsoft.Json;

/// <summary>
/// The chosen skin and the banked coins.
/// </summary>
[System.Serializable]
public class MainData
{
    [JsonProperty("skinId")]
    public int skinId;

    [JsonProperty("coins")]
    public int coins;
}
