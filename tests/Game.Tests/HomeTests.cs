/*
 * Drives the home screen end to end. A test sets up saved game JSON or GameManager.Data, loads the
 * Home scene and steps one frame. It then clicks buttons and toggles by object name and reads the
 * spawned player, skin previews, level items, audio volumes and the save file written back. Ads
 * and analytics are checked on their own, with console output captured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : EngineTest
{
    /// <summary>
    /// Live game data; tests change it before loading Home to choose what the scene shows.
    /// </summary>
    private static GameData Data => GameManager.Data;

    public HomeTests()
    {
        Scenes.Register();
    }

    private static void Home()
    {
        SceneManager.LoadScene("Home");
        // The player is spawned during this frame, so anything changed between loading and
        // stepping, such as the spawn point, takes effect.
        EngineLoop.Step(1f / 60);
    }

    private static void Click(string name) =>
        UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name).OnPointerClick(new PointerEventData());

    private static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    private static Player OnlyPlayer() => Assert.Single(All<Player>());

    private static Color Look(string skin) => All<SkinPreview>().Single(p => p.name == skin).GetComponent<Image>().color;

    /// <summary>
    /// Reads game.json back from disk, so assertions see what was saved, not just the in-memory
    /// data.
    /// </summary>
    private static GameData Saved() =>
        Newtonsoft.Json.JsonConvert.DeserializeObject<GameData>(SaveUtils.LoadJSON("game.json", null));

    [Fact]
    public void Job5_Home()
    {
        // Skin 1 is selected and owned, music is 0.25 and sound 0.5. Home must spawn the red
        // player at the moved spawn point, aim the camera at it and apply both volumes.
        SaveUtils.SaveJSON("game.json", "{'main': {'skinId': 1}, 'settings': {'music': 0.25, 'sound': 0.5}, 'levels': [], 'skins': [{'id': 0}, {'id': 1}]}");
        SceneManager.LoadScene("Home");
        var home = UnityEngine.Object.FindObjectOfType<HomeManager>();
        home.spawnPoint.position = new Vector3(3, 2);
        EngineLoop.Step(1f / 60);

        var player = OnlyPlayer();
        Assert.Equal("Player Red(Clone)", player.name);
        Assert.Equal(3, player.transform.position.x, 2);
        // y may sit up to 0.1 under the spawn point.
        Assert.InRange(player.transform.position.y, 1.9f, 2);
        Assert.Same(player.transform, CameraFollow.sceneInstance.target);
        Assert.Equal(0.25f, home.music.volume);
        Assert.Equal(0.5f, ISSingleton<SoundManager>.Instance.globalSoundsVolume);
        Assert.Equal("Welcome back!", UnityEngine.Object.FindObjectOfType<Toast>().GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void Job6_Skins()
    {
        Home();
        Assert.Equal(new[] { "Skin Classic(Clone)", "Skin Red(Clone)" }, All<SkinPreview>().Select(p => p.name));
        Assert.Equal(Color.white, Look("Skin Classic(Clone)"));
        // Skin 1 starts locked and greyed; owning it and broadcasting OnUIUpdated brightens its
        // preview without a reload.
        Assert.Equal(Color.gray, Look("Skin Red(Clone)"));

        Data.skins.Add(new SkinData { id = 1 });
        Messenger.Invoke(Events.OnUIUpdated);
        Assert.Equal(Color.white, Look("Skin Red(Clone)"));
        // Choosing the skin saves skinId 1 and swaps in the red player at the old one's x, with
        // the camera following the new one.
        OnlyPlayer().transform.position = new Vector3(4, 0);
        Click("Skin Red(Clone)");
        EngineLoop.Step(1f / 60);

        Assert.Equal(1, Saved().main.skinId);
        var player = OnlyPlayer();
        Assert.Equal("Player Red(Clone)", player.name);
        Assert.Equal(4, player.transform.position.x, 2);
        Assert.Same(player.transform, CameraFollow.sceneInstance.target);
    }

    [Fact]
    public void Skins_LockedNotChosen_HiddenListedOnceOwned()
    {
        Home();
        // Clicking a locked skin changes nothing and writes no save file.
        Click("Skin Red(Clone)");
        EngineLoop.Step(1f / 60);
        Assert.Equal(0, Data.main.skinId);
        Assert.Null(SaveUtils.LoadJSON("game.json", null));
        Assert.Equal("Player Classic(Clone)", OnlyPlayer().name);

        // Skin 2 gets a preview only once it is owned, and that preview is shown white.
        Data.skins.Add(new SkinData { id = 2 });
        Home();
        Assert.Equal(3, All<SkinPreview>().Length);
        Assert.Equal(Color.white, Look("Skin Gold(Clone)"));
    }

    [Fact]
    public void Job7_LevelsList()
    {
        Home();
        var items = All<LevelItem>();
        Assert.Equal(3, items.Length);
        Assert.Equal("1", items[0].GetComponentInChildren<Text>().text);
        // Only level 1 is open; closed items show their second child and no number text.
        Assert.Equal(new[] { true, false, false }, items.Select(i => i.isEnable));
        Assert.True(items[1].transform.GetChild(1).gameObject.activeSelf);
        Assert.Null(items[1].GetComponentInChildren<Text>());

        // Opening level 1 moves to SceneLoader and leaves it "L1" under LoadingScene by mail.
        items[0].GetComponent<Button>().OnPointerClick(new PointerEventData());
        Assert.Equal("SceneLoader", SceneManager.GetActiveScene().name);
        Assert.Equal(1, ISSingleton<GameManager>.Instance.currentLevelId);
        Assert.Equal("L1", Mail.GetPackage("LoadingScene", ""));
    }

    [Fact]
    public void Levels_ClosedLevelNotOpened()
    {
        Home();
        // Clicking a closed level keeps Home active and sends nothing.
        All<LevelItem>()[1].GetComponent<Button>().OnPointerClick(new PointerEventData());
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.False(Mail.HasPackage("SceneLoader", "LoadingScene"));
    }

    [Fact]
    public void Job16_Settings()
    {
        Home();
        var sound = new GameObject("Sound").AddComponent<AudioSource>();
        // An extra source registered as Sound shows that the Sound toggle affects registered
        // sources, while Music leaves them at 1.
        ISSingleton<SoundManager>.Instance.RegisterAudio(sound, AudioType.Sound);
        var home = UnityEngine.Object.FindObjectOfType<HomeManager>();
        var effects = OnlyPlayer().GetComponentInChildren<SkinEffects>().gameObject;

        // Each toggle saves at once, with Music zeroing only the music volume. Distortion and Skin
        // Effects turn their objects off.
        Click("Music");
        Assert.Equal("Music: off", All<Toggle>().First(t => t.name == "Music").GetComponentInChildren<Text>().text);
        Assert.Equal(0, Saved().settings.music);
        Assert.Equal(0, home.music.volume);
        Assert.Equal(1, sound.volume);
        Click("Sound");
        Assert.Equal(0, sound.volume);
        Click("Distortion");
        Assert.False(UnityEngine.Object.FindObjectOfType<Distortion>().enabled);
        Click("Skin Effects");
        Assert.False(effects.activeSelf);
        Assert.False(Saved().settings.skinEffects);
    }

    [Fact]
    public void Settings_SavedOffShownAndApplied_ThenBackOn()
    {
        // A fresh SettingsData loads with all toggles unchecked, music silent, distortion disabled
        // and effects hidden.
        Data.settings = new SettingsData();
        Home();
        EngineLoop.Step(1f / 60);
        Assert.All(All<Toggle>(), t => Assert.False(t.isToggled));
        Assert.Equal(0, UnityEngine.Object.FindObjectOfType<HomeManager>().music.volume);
        Assert.False(UnityEngine.Object.FindObjectOfType<Distortion>().enabled);
        // includeInactive is needed because the effects object starts inactive.
        var effects = OnlyPlayer().GetComponentInChildren<SkinEffects>(true).gameObject;
        Assert.False(effects.activeSelf);

        // Toggling back on restores the effects and full music volume.
        Click("Skin Effects");
        Click("Music");
        Assert.True(effects.activeSelf);
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<HomeManager>().music.volume);
    }

    [Fact]
    public void Job21_AdsAndAnalytics()
    {
        // With no ad ready, Show reports Failed through the callback before it returns.
        Assert.False(MyAds.IsReady("video"));
        MyAds.Result? result = null;
        MyAds.Show("video", r => result = r);
        Assert.Equal(MyAds.Result.Failed, result);
        Assert.Equal(MyAds.Result.Finished, MyAds.ToResult(UnityEngine.Advertisements.ShowResult.Finished));

        var log = new StringWriter();
        var console = Console.Out;
        // Analytics write to the console, so output is redirected to a StringWriter and restored
        // in finally even if an event throws.
        Console.SetOut(log);
        try
        {
            MyAnalytics.CustomEvent(MyAnalytics.GeneratorLevelCompleted);
            MyAnalytics.CustomEvent(MyAnalytics.MainSkinSelected, new Dictionary<string, object> { { "skinId", 1 } });
        }
        finally { Console.SetOut(console); }
        // Removing \r keeps the check independent of the platform's line ending.
        Assert.Equal("Analytics: Generator/LevelCompleted\nAnalytics: Main/SkinSelected skinId=1\n", log.ToString().Replace("\r", ""));
    }
}
