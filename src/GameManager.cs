using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The levels and skins on offer, and the saved game: read on Awake, written by Save.
/// </summary>
public class GameManager : ISSingleton<GameManager>
{
    private const string saveFileName = "game.json";
    private const string defaultDataPath = "DefaultGameData";

    public List<LevelViewData> levels;
    public List<SkinViewData> skins;

    public int currentLevelId;

    [System.NonSerialized] public GameData data;

    public static GameData Data
    {
        get { return Instance.data; }
    }

    private void Awake()
    {
        // Without a save the default shipped in Resources is used.
        string defaultJson = Resources.Load<TextAsset>(defaultDataPath).text;
        data = JsonConvert.DeserializeObject<GameData>(SaveUtils.LoadJSON(saveFileName, defaultJson));
    }

    public SkinViewData FindSkinViewDataById(int id)
    {
        return skins.Find(skin => skin.id == id);
    }

    public void Save()
    {
        SaveUtils.SaveJSON(saveFileName, JsonConvert.SerializeObject(data));
    }
}
