/*
 * Drives a player standing on a 40-unit floor through picking up, carrying, dropping and throwing
 * items with the Hands button, stepping the simulated engine loop between inputs. Each test builds
 * an item with Shield or Mine, presses buttons through Tap, then reads the Hands state, the item's
 * parent, rigidbody and hitbox, or a mine's signal light.
 */
using CnControls;
using UnityEngine;
using Xunit;

public class CarryingTests : EngineTest
{
    private readonly GameObject player;
    private readonly Hands hands;

    public CarryingTests()
    {
        Scenes.Box("Floor", new Vector2(0, -0.5f), new Vector2(40, 1));
        player = Object.Instantiate(Scenes.BuildPlayerPrefab("Player"));
        hands = player.GetComponent<Hands>();
        // Gives the new player 0.3 s of simulated time before any test presses a button.
        EngineLoop.Run(0.3f);
    }

    /// <summary>
    /// Holds the button down for one 1/60 s step and up for the next, so each call is exactly one
    /// press and the button is already released when the next input starts.
    /// </summary>
    internal static void Tap(string button)
    {
        CnInputManager.SetButton(button, true);
        EngineLoop.Step(1f / 60);
        CnInputManager.SetButton(button, false);
        EngineLoop.Step(1f / 60);
    }

    /// <summary>
    /// Builds a shield at height 0.5 on the item layer, with a solid collider on the root and a
    /// child trigger hitbox that starts disabled; carrying is expected to switch the hitbox on.
    /// </summary>
    internal static Shield Shield(float x)
    {
        var go = new GameObject("Shield") { layer = Scenes.ItemLayer };
        go.transform.position = new Vector2(x, 0.5f);
        go.AddComponent<BoxCollider2D>();
        var hitbox = Scenes.Child(go, "Hitbox").AddComponent<BoxCollider2D>();
        hitbox.isTrigger = true;
        hitbox.enabled = false;
        var shield = go.AddComponent<Shield>().Set("handsOffset", new Vector2(0.2f, 0.1f));
        shield.hitbox = hitbox;
        return shield;
    }

    private static GameObject Mine(float x)
    {
        var mine = Scenes.BuildMinePrefab();
        mine.layer = Scenes.ItemLayer;
        return Object.Instantiate(mine, new Vector2(x, 0.4f), Quaternion.identity);
    }

    [Fact]
    public void Job3_Carrying()
    {
        var shield = Shield(1.2f);
        var body = shield.GetComponent<Rigidbody2D>();
        Tap("Hands");
        Assert.True(hands.hasItem);
        Assert.Same(player.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().transform, shield.transform.parent);
        Assert.True(body.isKinematic);
        Assert.True(shield.hitbox.enabled);

        CnInputManager.SetAxis("Horizontal", -1);
        EngineLoop.Run(0.5f);
        // After half a second of walking left, the shield is expected at a fixed offset of (-0.6,
        // 1.2) from the player, so it moves with its carrier.
        Assert.Equal(player.transform.position + new Vector3(-0.6f, 1.2f), shield.transform.position);

        Tap("Hands");
        Assert.False(hands.hasItem);
        Assert.Null(shield.transform.parent);
        Assert.False(body.isKinematic);
        Assert.False(shield.hitbox.enabled);
        // Precision 1 compares after rounding to one decimal, so the dropped shield must leave at
        // about -6 horizontal speed, toward the side the player faced.
        Assert.Equal(-6, body.velocity.x, 1);
    }

    [Fact]
    public void Take_OnlyTheNearestItemInReach()
    {
        var shield = Shield(2.6f);
        Tap("Hands");
        Assert.False(hands.hasItem);

        shield.transform.position = new Vector2(1.2f, 0.5f);
        // The test expects this crate on the item layer, which has no item component, to be the
        // one chosen, so nothing is carried and the shield stays free.
        Scenes.Box("Crate", new Vector2(-1, 0.5f), Vector2.one, Scenes.ItemLayer);
        Tap("Hands");
        Assert.False(hands.hasItem);
        Assert.Null(shield.transform.parent);
    }

    [Fact]
    public void TakenMine_IsDisarmedAndRetargeted()
    {
        var mine = Mine(1.2f);
        var after = new Sprite();
        mine.AddComponent<MineItem>().Set("mineAfter", after).Set("targetMask", Scenes.Mask(Scenes.EnemyLayer));
        var light = mine.GetComponentInChildren<Signal>().GetComponent<SpriteRenderer>();
        EngineLoop.Run(0.2f);
        Assert.Equal(Color.red, light.color);

        Tap("Hands");
        Assert.Equal(Color.green, light.color);
        Assert.Same(after, mine.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(Scenes.Mask(Scenes.EnemyLayer), mine.GetComponent<CircleDetector>().targetMask);
        Tap("Hands");
        EngineLoop.Run(1.5f);
        // Unity's bool conversion makes this fail once the object is destroyed, so the taken and
        // dropped mine must survive 1.5 s next to the player.
        Assert.True(mine);
    }

    [Fact]
    public void ThrownBomb_FliesTheWayFacedArmsAndBlowsUp()
    {
        Scenes.BuildSceneServices();
        CnInputManager.SetAxis("Horizontal", -1);
        EngineLoop.Run(0.1f);
        CnInputManager.SetAxis("Horizontal", 0);
        var bomb = Mine(-1.2f);
        var detector = bomb.GetComponent<CircleDetector>();
        detector.enabled = false;
        detector.targetMask = Scenes.Mask(Scenes.EnemyLayer);
        var item = bomb.AddComponent<BombItem>().Set("itemType", ItemType.Throwable);
        item.activationDelay = 0.5f;
        item.detonationDelay = 1.5f;
        item.throwVelocity = new Vector2(5, 5);
        Tap("Hands");

        // The button is held, not tapped; holding Hands with a throwable in hand throws it, and
        // the x of throwVelocity becomes -5 because the player last walked left.
        CnInputManager.SetButton("Hands", true);
        EngineLoop.Step(1f / 60);
        Assert.Equal(new Vector2(-5, 5), bomb.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal("Throw_Item", player.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.GetCurrent(1).Animation.Name);
        // One step plus 0.4 s is about 0.42 s after the throw, under the 0.5 s activationDelay, so
        // the detector is still off; 0.2 s more takes it past.
        EngineLoop.Run(0.4f);
        Assert.False(detector.enabled);
        EngineLoop.Run(0.2f);
        Assert.True(detector.enabled);
        Assert.True(bomb);
        EngineLoop.Run(1f);
        Assert.False(bomb);
        Assert.Contains(Object.FindObjectsOfType<GameObject>(), o => o.name == "Explosion(Clone)");
    }
}
