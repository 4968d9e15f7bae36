/*
 * Checks the four detector kinds by recording their events in a text log. Watch names each
 * detector after its type's first letter and appends entries such as "C+P ": detector name, + or
 * -, and the target's first letter. Expect clears the log and advances one 0.02 s step, so a test
 * checks both the events and their order within that step. EnemyTests also uses Hover and
 * Detector.
 */
using UnityEngine;
using Xunit;

public class DetectorTests : EngineTest
{
    private string log = "";

    internal static GameObject Hover(float x, float y)
    {
        var player = Object.Instantiate(Scenes.BuildPlayerPrefab("Player"), new Vector3(x, y), Quaternion.identity);
        // Kinematic, so gravity never moves the player away from where a test puts it.
        player.GetComponent<Rigidbody2D>().isKinematic = true;
        return player;
    }

    /// <summary>
    /// Targets the player layer and treats the ground layer as obstacles; the extra arguments are
    /// name, value pairs and must come in pairs.
    /// </summary>
    internal static T Detector<T>(GameObject go, params object[] fields) where T : DetectorBase
    {
        var detector = go.AddComponent<T>();
        detector.targetMask = Scenes.Mask(Scenes.PlayerLayer);
        detector.Set("obstacleMask", Scenes.Mask(Scenes.GroundLayer));
        for (int i = 0; i < fields.Length; i += 2) detector.Set((string)fields[i], fields[i + 1]);
        return detector;
    }

    private T Watch<T>(float x, float y, params object[] fields) where T : DetectorBase
    {
        var detector = Detector<T>(new GameObject(typeof(T).Name[0].ToString()), fields);
        detector.transform.position = new Vector3(x, y);
        detector.OnTargetDetected += t => log += detector.name + "+" + t.name[0] + " ";
        detector.OnTargetMissed += t => log += detector.name + "-" + t.name[0] + " ";
        return detector;
    }

    private void Expect(string events)
    {
        log = "";
        EngineLoop.Step(0.02f);
        Assert.Equal(events, log);
    }

    [Fact]
    public void Job10_Detectors()
    {
        var player = Hover(0, 0);
        var wall = Scenes.Box("Wall", new Vector2(0, 3.5f), new Vector2(2, 0.5f));
        Watch<CircleDetector>(-3, 0.5f, "radius", 3f);
        Watch<FieldDetector>(3, 0.5f, "direction", 180f, "viewRadius", 4f);
        Watch<LineDetector>(0, 0, "start", new Vector2(0, -1), "end", new Vector2(0, 3));
        var ray = Watch<RayDetector>(0, 5, "direction", Vector2.down, "distance", 10f);
        // The wall at y 3.5 lies between the downward ray at y 5 and the player, so only the other
        // three report, in the order they were created.
        Expect("C+P F+P L+P ");
        Assert.False(ray.detected);

        Object.DestroyImmediate(wall);
        Expect("R+P ");
        Assert.Same(player, ray.target);

        player.transform.position = new Vector3(20, 0);
        Expect("C-P F-P L-P R-P ");
    }

    [Fact]
    public void FieldDetector_SeesInRangeInItsConeOnly_MirroredWithTheBody()
    {
        var player = Hover(2, 0);
        var field = Watch<FieldDetector>(0, 0.5f, "viewRadius", 3f);
        Expect("F+P ");
        player.transform.position = new Vector3(-2, 0);
        Expect("F-P ");
        // At x -2 the player is behind the cone's default facing; flipping the object's x scale
        // mirrors the cone so the same spot is seen, while x -3.5 is beyond the 3-unit viewRadius.
        field.transform.localScale = new Vector3(-1, 1, 1);
        Expect("F+P ");
        player.transform.position = new Vector3(-3.5f, 0);
        Expect("F-P ");
    }

    [Fact]
    public void LineSeesThroughWallsAndFollowsItsBody_RayTurnsWithTheBody()
    {
        Hover(0, 0);
        Scenes.Box("Wall", new Vector2(-1.5f, 1), new Vector2(0.2f, 3));
        var line = Watch<LineDetector>(0, 1, "start", new Vector2(-3, 0), "end", new Vector2(3, 0), "worldSpace", false);
        var ray = Watch<RayDetector>(3, 1, "direction", Vector2.right, "distance", 5f);
        // The line reports through the wall crossing it at x -1.5, while the ray at x 3 points
        // right, away from the player.
        Expect("L+P ");
        ray.transform.localScale = new Vector3(-1, 1, 1);
        line.transform.position = new Vector3(0, 5);
        // Flipping the ray's scale turns it toward the player, and raising the line's object to y
        // 5 carries the local-space line with it; both events land in the same step.
        Expect("L-P R+P ");
    }

    [Fact]
    public void Detector_MissesTheOldTargetFirst_AndOnSwitchOffOrDestroy()
    {
        var a = Hover(1, 0);
        var b = Hover(20, 0);
        a.name = "A";
        b.name = "B";
        var circle = Watch<CircleDetector>(0, 0.5f, "radius", 2f);
        Expect("C+A ");
        a.transform.position = new Vector3(20, 0);
        b.transform.position = new Vector3(1, 0);
        Expect("C-A C+B ");

        log = "";
        circle.enabled = false;
        // Disabling reports the miss at once, without a step.
        Assert.Equal("C-B ", log);
        circle.enabled = true;
        Expect("C+B ");
        Object.DestroyImmediate(b);
        Expect("C-B ");

        a.transform.position = new Vector3(-1.3f, 0);
        Hover(1.5f, 0);
        Scenes.Box("Wall", new Vector2(-0.8f, 1), new Vector2(0.2f, 3));
        // A is about 1.39 from the detector but behind the new wall, and the new player is about
        // 1.58 away in the open; the test expects no event for either.
        Expect("");
    }
}
