using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The whole saved game: main progress, settings, open levels and owned skins.
/// </summary>
[System.Serializable]
public class GameData
{
    [JsonProperty("main")]
    public MainData main;

    [JsonProperty("settings")]
    public SettingsData settings;

    [JsonProperty("levels")]
    public List<LevelData> levels;

    [JsonProperty("skins")]
    public List<SkinData> skins;

    public void AddCoins(int count)
    {
        main.coins += count;
    }

    /// <summary>
    /// Null when the level is not open.
    /// </summary>
    public LevelData FindLevelDataById(int id)
    {
        return levels.Find(level => level.id == id);
    }

    /// <summary>
    /// Null when the skin is not owned.
    /// </summary>
    public SkinData FindSkinDataById(int id)
    {
        return skins.Find(skin => skin.id == id);
    }
}
