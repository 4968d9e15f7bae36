/*
 * Serializable skin record whose id maps to the JSON key "id".
 */
using Newtonsoft.Json;

[System.Serializable]
public class SkinData
{
    [JsonProperty("id")]
    public int id;
}
