/*
 * Serializable level record whose id maps to the JSON key "id".
 */
using Newtonsoft.Json;

[System.Serializable]
public class LevelData
{
    [JsonProperty("id")]
    public int id;
}
