/*
 * Tests the Messenger event bus and the Mail packages passed between scenes. Listener registers
 * its attributed methods on Awake and records each call as a string, which tests compare after
 * invoking events by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Listener : MonoBehaviour
{
    public List<string> heard = new List<string>();

    private void Awake() => Messenger.RegisterAll(this);

    [Messenger.Handler(Events.OnEnemyDied)]
    private void Died() => heard.Add("died");

    /// <summary>
    /// Registered under two events; the extra true on "Ping" lets it run while the object is
    /// inactive.
    /// </summary>
    [Messenger.Handler("Ping", true), Messenger.Handler(Events.OnUIUpdated)]
    public void Ping() => heard.Add("ping");

    [Messenger.Handler("Count")]
    private void Count(int n) => heard.Add("count" + n);
}

public class MessageTests : EngineTest
{
    static Listener Listen(string name) => new GameObject(name).AddComponent<Listener>();

    [Fact]
    public void Job18_Messages()
    {
        var on = Listen("On");
        var off = Listen("Off");
        var gone = Listen("Gone");
        // An inactive listener hears only the Ping handler marked true, and a destroyed one hears
        // nothing.
        off.gameObject.SetActive(false);
        UnityEngine.Object.DestroyImmediate(gone.gameObject);
        Messenger.Invoke(Events.OnEnemyDied);
        Messenger.Invoke("OnUIUpdated");
        Messenger.Invoke("Ping");
        Messenger.Invoke("Count", 2);
        Assert.Equal(new[] { "died", "ping", "ping", "count2" }, on.heard);
        Assert.Equal(new[] { "ping" }, off.heard);
        Assert.Empty(gone.heard);

        SceneManager.AddScene("PostLevel", () => { });
        // Packages addressed to PostLevel are readable there and are dropped once another scene
        // loads.
        Mail.AddPackage("PostLevel", "Coins", 5);
        SceneManager.LoadScene("PostLevel");
        Assert.Equal(5, Mail.GetPackage("Coins", 0));
        SceneManager.LoadScene("Test");
        Assert.False(Mail.HasPackage("PostLevel", "Coins"));
    }

    [Fact]
    public void Messenger_RegistersOnceStopsAtAMismatchAndChecksOnlyItsOwnObject()
    {
        var parent = new GameObject("Parent");
        var child = Listen("Child");
        child.transform.SetParent(parent.transform);
        parent.SetActive(false);
        // Only the child's own active flag counts. Awake already registered it, so the second
        // RegisterAll adds no duplicates and each invoke records one "died".
        Messenger.RegisterAll(child);
        Messenger.Register(Events.OnEnemyDied, child.Ping);
        Messenger.Invoke(Events.OnEnemyDied);
        Messenger.Unregister(Events.OnEnemyDied, child.Ping);
        Messenger.Invoke(Events.OnEnemyDied);
        Assert.Equal(new[] { "died", "ping", "died" }, child.heard);

        // Invoking Count without the int its handler takes stops there, so the Ping added later
        // never runs. An event nobody listens to does nothing.
        Messenger.Register("Count", child.Ping);
        Messenger.Invoke("Count");
        Messenger.Invoke("Never");
        Assert.Equal(3, child.heard.Count);

        Messenger.Register("Odd", () => child.heard.Clear());
        Assert.Throws<InvalidCastException>(() => Messenger.Invoke("Odd"));
    }

    [Fact]
    public void Mail_ClearsOnlyTheUnloadedScenesPackages()
    {
        SceneManager.AddScene("Other", () => { });
        Mail.AddPackage("Level", 1);
        // A later package under the same key replaces the earlier one. A missing key returns the
        // default, and a wrong type throws.
        Mail.AddPackage("Level", 2);
        Mail.AddPackage("Other", "Kept", true);
        Assert.Equal(2, Mail.GetPackage("Level", 0));
        Assert.Equal(7, Mail.GetPackage("Missing", 7));
        Assert.Throws<InvalidCastException>(() => Mail.GetPackage("Level", "text"));
        // Loading Other drops the Test scene's packages but keeps those addressed to Other.
        SceneManager.LoadScene("Other");
        Assert.False(Mail.HasPackage("Test", "Level"));
        Assert.True(Mail.GetPackage("Kept", false));
    }
}
