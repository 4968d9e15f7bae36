/*
 * xUnit tests check that game data saved through GameManager survives destroying its singleton,
 * that SaveUtils round-trips files and rejects a mismatched type, and that without a save the data
 * holds defaults. Restart destroys the manager's game object, so the checks after it expect the
 * values that were saved.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new instance per test, so scene registration runs before every test.
    /// </summary>
    public SaveTests() => Scenes.Register();

    private static void Restart() => Object.DestroyImmediate(ISSingleton<GameManager>.Instance.gameObject);

    [Fact]
    public void Job17_Saving()
    {
        var data = GameManager.Data;
        data.AddCoins(7);
        data.main.skinId = 1;
        data.skins.Add(new SkinData { id = 1 });
        data.levels.Add(new LevelData { id = 2 });
        data.settings.sound = 0.5f;
        ISSingleton<GameManager>.Instance.Save();
        Restart();

        // Data is fetched again because the earlier reference was taken before the restart.
        data = GameManager.Data;
        Assert.Equal(7, data.main.coins);
        Assert.Equal(1, data.main.skinId);
        Assert.NotNull(data.FindSkinDataById(1));
        Assert.NotNull(data.FindLevelDataById(2));
        Assert.Equal(0.5f, data.settings.sound);

        SaveUtils.Save("skins.bin", new List<SkinData> { new SkinData { id = 4 } });
        Assert.Equal(4, SaveUtils.Load<List<SkinData>>("skins.bin", null)[0].id);
        SaveUtils.Save("skins.bin", new List<LevelData> { new LevelData { id = 4 } });
        // The file now holds level data, so loading it as a skin list must throw.
        Assert.Throws<SerializationException>(() => SaveUtils.Load<List<SkinData>>("skins.bin", null));
        SaveUtils.Delete("skins.bin");
        // A missing file gives back the supplied default, here null.
        Assert.Null(SaveUtils.Load<List<SkinData>>("skins.bin", null));

        SaveUtils.Delete("game.json");
        Assert.Equal("none", SaveUtils.LoadJSON("game.json", "none"));
        // With the JSON save deleted, a restart must start from zero coins.
        Restart();
        Assert.Equal(0, GameManager.Data.main.coins);
    }

    [Fact]
    public void NoSave_GivesDefault_UnknownTextKeyGivenBack()
    {
        var data = GameManager.Data;
        Assert.Equal(0, data.main.skinId);
        Assert.Equal(0, data.main.coins);
        // A fresh save holds only level 1 and skin 0.
        Assert.NotNull(data.FindLevelDataById(1));
        Assert.Null(data.FindLevelDataById(2));
        Assert.NotNull(data.FindSkinDataById(0));
        Assert.Null(data.FindSkinDataById(1));
        Assert.Equal(1, data.settings.music);
        Assert.True(data.settings.distortion && data.settings.skinEffects);

        var texts = ISSingleton<LocalizationService>.Instance;
        Assert.Equal("Level", texts.GetTextByKey("text_level"));
        // An unknown key is given back unchanged.
        Assert.Equal("text_missing", texts.GetTextByKey("text_missing"));
    }
}
