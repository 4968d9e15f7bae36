/*
 * Checks interface widgets and visual effects by building small scenes and stepping the loop at
 * dt. Job19 covers a toggle, an exit marker, a hover button, a spinner, a scaling scroll list and
 * a camera-framing floating panel. Job20 covers coin bobbing and pickup, effect clean-up, camera
 * shake, the toast, the distortion material, particle rotation, the water surface and rope
 * building. The last test checks that only the player collects coins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : EngineTest
{
    const float dt = 1f / 60;

    /// <summary>
    /// A unit box on the player layer with gravity off, so it stays wherever a test places it.
    /// </summary>
    static GameObject Body(Vector2 at)
    {
        var body = Scenes.Box("Body", at, Vector2.one, Scenes.PlayerLayer);
        body.AddComponent<Rigidbody2D>().gravityScale = 0;
        return body;
    }

    [Fact]
    public void Job19_InterfacePieces()
    {
        Toggle toggle = null;
        // toggle is assigned only when loading the scene runs this builder, so it is used only
        // after LoadScene.
        SceneManager.AddScene("UI", () => toggle = Scenes.BuildToggle(new GameObject("UI", typeof(RectTransform)), "Music"));
        SceneManager.LoadScene("UI");
        Scenes.BuildSceneServices();
        var ui = toggle.transform.parent.gameObject;
        var icon = Scenes.Child(ui, "Exit Icon").AddComponent<ExitIcon>();
        icon.marker = (RectTransform)Scenes.Child(icon.gameObject, "Marker").transform;
        var exit = new GameObject("Exit") { tag = "Finish" }.transform;
        exit.position = new Vector3(80, 1);
        var easy = Scenes.Child(ui, "Easy", new Vector3(4, 0)).AddComponent<EntranceEasyButton>();
        var spinner = Scenes.Child(ui, "Spinner").AddComponent<Rotator>().transform;
        var scroll = Scenes.Child(ui, "Scroll");
        var content = (RectTransform)Scenes.Child(scroll, "Content").transform;
        scroll.AddComponent<ScrollRect>().content = content;
        scroll.AddComponent<ScaleScrollRect>().ScaleCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 1));
        Scenes.Child(content.gameObject, "A");
        Scenes.Child(content.gameObject, "B", new Vector3(50, 0));
        Scenes.Child(content.gameObject, "C", new Vector3(100, 0));
        var panel = new GameObject("Panel").AddComponent<FloatingPanel>().Set("offsetY", 4f);
        var trigger = Scenes.Box("Trigger", Vector2.zero, new Vector2(2, 2));
        trigger.GetComponent<BoxCollider2D>().isTrigger = true;
        trigger.AddComponent<FloatingPanelTrigger>().Set("floatingPanel", panel);
        EngineLoop.Step(dt);

        var changes = new List<bool>();
        toggle.StateChanged.AddListener(changes.Add);
        toggle.GetComponent<Button>().OnPointerClick(null);
        var title = toggle.GetComponentInChildren<Text>();
        Assert.Equal(("Music: on", Color.green), (title.text, toggle.GetComponent<Image>().color));
        // The click raises StateChanged once with true; SetState(false) changes the title without
        // raising it, so the list still holds that one entry.
        toggle.SetState(false);
        Assert.Equal(("Music: off", 1, true), (title.text, changes.Count, changes[0]));

        // With the exit far right at x 80 the marker is held at (50, 1), pointing right; once the
        // exit moves to (1, 2) the marker sits on it, turned 180 degrees.
        Assert.Equal(new Vector3(50, 1), icon.marker.position);
        Assert.True(Vector3.Dot(icon.marker.up, Vector3.right) > 0.99f);
        exit.position = new Vector3(1, 2);
        EngineLoop.Step(dt);
        Assert.Equal(new Vector3(1, 2), icon.marker.position);
        Assert.Equal(180, icon.marker.localEulerAngles.z, 2);

        easy.OnPointerEnter(null);
        Assert.InRange(Vector3.Distance(easy.transform.position, new Vector3(4, 0)), 0.001f, 3);
        easy.ResetPosition();
        Assert.Equal(new Vector3(4, 0), easy.transform.position);

        float Scale(int i) => content.GetChild(i).localScale.x;
        // With the curve running from 0.5 to 1, the child at the content origin gets 1, the one
        // 100 away gets 0.5 and the one at 50 gets the midpoint 0.75; scrolling the content by
        // -100 reverses the order.
        Assert.Equal((1, 0.75f, 0.5f), (Scale(0), Scale(1), Scale(2)));
        content.anchoredPosition = new Vector2(-100, 0);
        EngineLoop.Step(dt);
        Assert.Equal((0.5f, 0.75f, 1), (Scale(0), Scale(1), Scale(2)));

        var camera = CameraFollow.sceneInstance;
        var body = Body(Vector2.zero);
        camera.SetTarget(body.transform);
        EngineLoop.Run(0.3f);
        // While the body is inside the 2x2 trigger, the camera targets the panel and uses its
        // offsetY of 4.
        Assert.Equal((Vector3.one, panel.transform, 4f), (panel.transform.localScale, camera.target, camera.offset.y));
        var other = Body(new Vector2(0.5f, 0.5f));
        EngineLoop.Step(dt);
        other.transform.position = new Vector3(-5, 0);
        body.transform.position = new Vector3(5, 0);
        EngineLoop.Run(0.3f);
        // Once both bodies have left the trigger, the camera returns to the body with offset 1 and
        // the panel is hidden.
        Assert.Equal((body.transform, 1f, false), (camera.target, camera.offset.y, panel.gameObject.activeSelf));
        // Sweeps the body across the trigger and back in 0.05 s steps, so it ends inside and the
        // panel must reappear.
        foreach (var x in new[] { 0, 5, 0 })
        {
            body.transform.position = new Vector3(x, 0);
            EngineLoop.Step(0.05f);
        }
        EngineLoop.Run(0.3f);
        Assert.True(panel.gameObject.activeSelf);

        Time.timeScale = 0;
        float before = spinner.eulerAngles.z;
        EngineLoop.Run(1.25f);
        // Adding 720 and taking % 360 folds the change into 0 to 360 however the angle wrapped;
        // the spinner must still turn 270.25 degrees in 1.25 s with timeScale at 0.
        Assert.Equal(270.25, (spinner.eulerAngles.z - before + 720) % 360, 0.1);
    }

    [Fact]
    public void Job20_Effects()
    {
        Scenes.BuildSceneServices();
        var coin = Object.Instantiate(Scenes.CoinPattern(1).pattern.prefab).GetComponentInChildren<Coin>();
        var heights = new List<float>();
        for (int i = 0; i < 420; i++)
        {
            EngineLoop.Step(dt);
            heights.Add(coin.transform.position.y);
        }
        // 420 steps are 7 s; the coin bobs between about 1.2 and 1.8.
        Assert.InRange(heights.Min(), 1.19f, 1.22f);
        Assert.InRange(heights.Max(), 1.78f, 1.81f);

        var body = Body(coin.transform.position);
        EngineLoop.Run(0.05f);
        Assert.True(coin == null);
        var effects = SceneEffects.sceneInstance;
        effects.PlayExplosion(Vector3.up);
        effects.PlayBigExplosion(Vector3.up);
        effects.PlayBlood(Vector3.up);
        // Collecting the coin spawned its effect first, before the three played here.
        Assert.Equal("Coin Effect(Clone)", Root.transform.GetChild(0).name);
        EngineLoop.Run(0.9f);
        Assert.Equal(4, Root.transform.childCount);
        EngineLoop.Run(0.2f);
        // Four effects remain after 0.9 s, and all are removed by 1.1 s.
        Assert.Equal(0, Root.transform.childCount);

        var camera = CameraFollow.sceneInstance;
        camera.SetTarget(body.transform);
        EngineLoop.Run(2);
        float Off() => Vector3.Distance(body.transform.position + camera.offset, camera.transform.position);
        Assert.True(Off() < 0.01f);
        camera.Shake(1);
        EngineLoop.Step(dt);
        // Off measures how far the camera is from body plus offset; a shake moves it off by 0.0001
        // to 1, and it settles within 0.4 s.
        Assert.InRange(Off(), 0.0001f, 1);
        EngineLoop.Run(0.4f);
        Assert.True(Off() < 0.01f);

        var toast = Toast.sceneInstance;
        var text = toast.GetComponentInChildren<Text>(true);
        toast.Show("Hi");
        EngineLoop.Run(2);
        toast.Show("Again");
        EngineLoop.Run(2);
        // The second Show restarts the display time, so "Again" is still visible 2 s later and
        // gone 1.1 s after that; the true argument finds the text while it is inactive.
        Assert.Equal(("Again", true), (text.text, text.gameObject.activeSelf));
        EngineLoop.Run(1.1f);
        Assert.False(text.gameObject.activeSelf);

        var lens = camera.GetComponent<Distortion>();
        lens.distortionShader = new Shader();
        lens.distortionSettings.aberrationIntensity = 0.3f;
        lens.distortionSettings.vignetteIntensity = 0.6f;
        const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        // OnRenderImage and material are non-public, so they are reached by reflection; the two
        // render arguments are null.
        typeof(Distortion).GetMethod("OnRenderImage", hidden).Invoke(lens, new object[2]);
        var material = (Material)typeof(Distortion).GetProperty("material", hidden).GetValue(lens);
        Assert.Equal((0.3f, 0.6f), (material.GetFloat("_AberrationIntensity"), material.GetFloat("_VignetteIntensity")));

        var sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
        sparks.gameObject.AddComponent<ParticleRotate>().RotateParticles();
        EngineLoop.Step(dt);
        sparks.Emit(3);
        EngineLoop.Step(dt);
        var particles = new ParticleSystem.Particle[3];
        sparks.GetParticles(particles);
        // Each particle's z rotation must equal 180 minus its velocity angle in degrees, to two
        // decimals.
        Assert.All(particles, p => Assert.Equal(180 - Mathf.Atan2(p.velocity.y, p.velocity.x) * Mathf.Rad2Deg, p.rotation3D.z, 2));

        var water = new GameObject("Water").AddComponent<Water2D>();
        water.GetComponent<BoxCollider2D>().isTrigger = true;
        var mesh = water.GetComponent<MeshFilter>().mesh;
        Body(new Vector2(0.5f, 0.5f));
        EngineLoop.Run(0.1f);
        // The body at (0.5, 0.5) inside the water trigger pushes mesh vertex 15 below 0.45.
        Assert.True(mesh.vertices[15].y < 0.45f);

        var rope = new GameObject("Rope").AddComponent<Rope2D>();
        rope.nodes = new List<Rope2D.Node> { new Rope2D.Node { position = Vector3.left, connection = true }, new Rope2D.Node { position = new Vector3(0.1f, 0) } };
        rope.Rebuild();
        var parts = rope.transform.Cast<Transform>().Select(t => t.GetComponent<Rigidbody2D>()).ToList();
        // Two nodes one unit apart rebuild into 7 linked bodies and 7 line points; the first node,
        // marked as a connection, is kinematic and the last is not.
        Assert.Equal((7, 7, true, false), (parts.Count, rope.lineRenderer.positionCount, parts[0].isKinematic, parts[6].isKinematic));
        // Each part is joined by a WheelJoint2D to the part before it.
        for (int i = 1; i < 7; i++) Assert.Same(parts[i - 1], parts[i].GetComponent<WheelJoint2D>().connectedBody);
    }

    [Fact]
    public void Coin_IsTakenByThePlayerOnly()
    {
        Scenes.Register();
        Scenes.BuildSceneServices();
        var listener = new GameObject().AddComponent<PlayerTests.Listener>();
        Messenger.Register(Events.OnCoinCollected, listener.Hear);
        Scenes.Box("Floor", new Vector2(0.5f, 0.5f), new Vector2(9, 1));
        var coin = Object.Instantiate(Scenes.CoinPattern(1).pattern.prefab).GetComponentInChildren<Coin>();
        var mine = Object.Instantiate(Scenes.BuildMinePrefab(), coin.transform.position, Quaternion.identity);
        EngineLoop.Run(0.5f);
        // A mine dropped on the coin rests on the floor top at y 1 without taking it, and no coin
        // event is heard.
        Assert.Equal((true, 0), (coin != null, listener.heard));
        Assert.InRange(mine.transform.position.y, 1.3f, 1.5f);

        Object.Instantiate(Scenes.BuildPlayerPrefab("Player"), new Vector3(0.5f, 1), Quaternion.identity);
        EngineLoop.Run(0.2f);
        // The player placed beside the coin takes it within 0.2 s, and the event is heard exactly
        // once.
        Assert.Equal((true, 1), (coin == null, listener.heard));
    }
}
