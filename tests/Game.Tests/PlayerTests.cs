/*
 * Tests player movement, animation and health on a floor spanning x -20 to 20 beside a wall whose
 * face is at x 6. Each test gets a fresh player that has settled for half a second and drives it
 * through CnInputManager axes and buttons. It advances time with EngineLoop and reads the state
 * machine, collision flags, velocity, Spine animation and particle children. Item pick-up and
 * button taps reuse the CarryingTests helpers.
 */
using CnControls;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class PlayerTests : EngineTest
{
    private readonly GameObject player;
    private readonly Player control;
    private readonly Controller2D controller;
    private readonly Rigidbody2D body;

    public PlayerTests()
    {
        Scenes.Box("Floor", new Vector2(0, -0.5f), new Vector2(40, 1));
        // The wall is 1 wide and centred at x 6.5, so its left face is x 6, and it rises to y 20.
        Scenes.Box("Wall", new Vector2(6.5f, 10), new Vector2(1, 20));
        player = Object.Instantiate(Scenes.BuildPlayerPrefab("Player"));
        control = player.GetComponent<Player>();
        controller = player.GetComponent<Controller2D>();
        body = player.GetComponent<Rigidbody2D>();
        // Half a second lets the player fall onto the floor before each test starts.
        EngineLoop.Run(0.5f);
    }

    [Fact]
    public void Job1_PlayerMovement()
    {
        Assert.True(controller.collisions.below);
        Assert.Equal(PlayerState.Standing, control.state);

        CnInputManager.SetAxis("Horizontal", 1);
        // Running right for 2 s ends against the wall face at about x 5.5.
        EngineLoop.Run(0.3f);
        Assert.Equal(PlayerState.Running, control.state);
        EngineLoop.Run(2f);
        Assert.True(controller.collisions.right);
        Assert.InRange(player.transform.position.x, 5.4f, 5.6f);

        CnInputManager.SetButton("Jump", true);
        EngineLoop.Run(0.3f);
        CnInputManager.SetButton("Jump", false);
        Assert.True(player.transform.position.y > 2);
        EngineLoop.Run(0.5f);
        Assert.True(control.wallSliding);
        Assert.Equal(PlayerState.Sliding, control.state);

        // A jump from the slide with no horizontal input carries the player left.
        CnInputManager.SetAxis("Horizontal", 0);
        CnInputManager.SetButton("Jump", true);
        EngineLoop.Step(1f / 60);
        CnInputManager.SetButton("Jump", false);
        Assert.Equal(PlayerState.WallJumping, control.state);
        EngineLoop.Run(0.2f);
        Assert.True(body.velocity.x < 0);
        Assert.True(player.transform.position.x < 5.3f);
        CnInputManager.SetAxis("Horizontal", 0);

        // A small box on the player layer with its own Controller2D, masked to ground, shows that
        // collision detection works apart from the player.
        var small = Scenes.Box("Small", new Vector2(-3, 0.125f), new Vector2(0.25f, 0.25f), Scenes.PlayerLayer).AddComponent<Controller2D>();
        small.collisionMask = Scenes.Mask(Scenes.GroundLayer);
        EngineLoop.Step(1f / 60);
        Assert.True(small.collisions.below);
    }

    private float Peak()
    {
        float top = 0;
        // 90 frames at 1/60 s cover 1.5 s; returns the highest y seen.
        for (int i = 0; i < 90; i++)
        {
            EngineLoop.Step(1f / 60);
            top = Mathf.Max(top, player.transform.position.y);
        }
        return top;
    }

    [Fact]
    public void Jump_ShortWhenLetGoEarly_OneSecondJumpInAir()
    {
        // Holding jump peaks above 4, while a tap peaks below 3.
        CnInputManager.SetButton("Jump", true);
        Assert.True(Peak() > 4);
        CnInputManager.SetButton("Jump", false);
        EngineLoop.Step(1f / 60);
        CarryingTests.Tap("Jump");
        Assert.True(Peak() < 3);

        // This runs twice. A second press 0.3 s into a jump sets maxJumpVelocity, a third press
        // 0.2 s later leaves upward speed under 10, and 1.5 s on the floor restores the air jump.
        for (int landed = 0; landed < 2; landed++)
        {
            CarryingTests.Tap("Jump");
            EngineLoop.Run(0.3f);
            CnInputManager.SetButton("Jump", true);
            EngineLoop.Step(1f / 60);
            Assert.Equal(control.maxJumpVelocity, body.velocity.y);
            CnInputManager.SetButton("Jump", false);
            EngineLoop.Run(0.2f);
            CarryingTests.Tap("Jump");
            Assert.True(body.velocity.y < 10);
            EngineLoop.Run(1.5f);
        }
    }

    [Fact]
    public void WallSlide_CapsTheFallSticksAndJumpsByInput()
    {
        CnInputManager.SetAxis("Horizontal", 1);
        EngineLoop.Run(2f);
        CnInputManager.SetButton("Jump", true);
        EngineLoop.Run(0.8f);
        Assert.True(control.wallSliding);
        // Sliding caps the fall at 3 to 4 units per second.
        Assert.InRange(body.velocity.y, -4, -3);

        // Jump is released for a frame first so the next press counts as new.
        CnInputManager.SetButton("Jump", false);
        EngineLoop.Step(1f / 60);
        CnInputManager.SetButton("Jump", true);
        EngineLoop.Step(1f / 60);
        // Pressing toward the wall while jumping gives (-7.5, 16); the away jump below gives (-18,
        // 17).
        Assert.Equal(new Vector2(-7.5f, 16), body.velocity);
        EngineLoop.Run(0.6f);

        // Holding away for 0.2 s, the player still touches the wall, so the slide sticks before
        // the away jump.
        CnInputManager.SetAxis("Horizontal", -1);
        EngineLoop.Run(0.2f);
        Assert.True(controller.collisions.right);
        CnInputManager.SetButton("Jump", false);
        EngineLoop.Step(1f / 60);
        CnInputManager.SetButton("Jump", true);
        EngineLoop.Step(1f / 60);
        Assert.Equal(new Vector2(-18, 17), body.velocity);
    }

    /// <summary>
    /// Reports whether the child "&lt;name&gt; Dust" is playing, or false if there is none.
    /// </summary>
    private bool Dust(string name)
    {
        foreach (Transform t in player.transform)
            if (t.name == name + " Dust") return t.GetComponent<ParticleSystem>().isPlaying;
        return false;
    }

    [Fact]
    public void Job2_PlayerLook()
    {
        var anim = player.GetComponentInChildren<SkeletonAnimation>().state;
        CnInputManager.SetAxis("Horizontal", -1);
        EngineLoop.Run(0.3f);
        Assert.Equal("Run", anim.GetCurrent(0).Animation.Name);
        // Moving left flips localScale.x to -1.
        Assert.Equal(-1, player.transform.localScale.x);
        CnInputManager.SetAxis("Horizontal", 0);
        EngineLoop.Run(0.3f);
        // Stopping plays StopRun with Edle queued after it.
        Assert.Equal("StopRun", anim.GetCurrent(0).Animation.Name);
        Assert.Equal("Edle", anim.GetCurrent(0).Next.Animation.Name);
        Assert.False(Dust("Ground"));
        CarryingTests.Tap("Jump");
        Assert.Equal("Jump", anim.GetCurrent(0).Animation.Name);
        // Taking off plays air dust; landing plays ground dust.
        Assert.True(Dust("Air"));
        EngineLoop.Run(1.5f);
        Assert.True(Dust("Ground"));

        CarryingTests.Shield(player.transform.position.x + 1.2f);
        // Holding an item switches to the _Item animations. The wall jump plays wall dust and
        // turns the player to face left.
        CarryingTests.Tap("Hands");
        Assert.Equal("StopRun_Item", anim.GetCurrent(0).Animation.Name);
        CnInputManager.SetAxis("Horizontal", 1);
        EngineLoop.Run(2f);
        CnInputManager.SetButton("Jump", true);
        EngineLoop.Run(0.8f);
        Assert.Equal("Slide_Item", anim.GetCurrent(0).Animation.Name);
        CnInputManager.SetAxis("Horizontal", 0);
        CnInputManager.SetButton("Jump", false);
        EngineLoop.Step(1f / 60);
        Assert.False(Dust("Wall"));
        CarryingTests.Tap("Jump");
        Assert.Equal("WallJump_Item", anim.GetCurrent(0).Animation.Name);
        Assert.True(Dust("Wall"));
        Assert.Equal(-1, player.transform.localScale.x);
    }

    /// <summary>
    /// Counts OnPlayerDied broadcasts.
    /// </summary>
    public class Listener : MonoBehaviour
    {
        public int heard;

        public void Hear() => heard++;
    }

    [Fact]
    public void Job4_PlayerHealth()
    {
        Scenes.BuildSceneServices();
        var health = player.GetComponent<PlayerHealth>();
        var listener = new GameObject().AddComponent<Listener>();
        Messenger.Register(Events.OnPlayerDied, listener.Hear);
        var shield = CarryingTests.Shield(1.2f);
        CarryingTests.Tap("Hands");
        // A normal hit while holding the shield costs one health and keeps full control.
        health.ApplyDamage(1, DamageType.Normal);
        Assert.Equal((2, true), (health.Health, control.fullControl));

        CnInputManager.SetAxis("Horizontal", 1);
        EngineLoop.Run(2f);
        CnInputManager.SetButton("Jump", true);
        EngineLoop.Run(0.8f);
        CnInputManager.SetButton("Jump", false);
        EngineLoop.Step(1f / 60);
        // An energy hit during a wall slide takes control away for shockTime, so the jump tap is
        // ignored.
        health.ApplyDamage(1, DamageType.Energy);
        CarryingTests.Tap("Jump");
        Assert.Equal((PlayerState.Sliding, false), (control.state, control.fullControl));
        EngineLoop.Run(control.shockTime);
        Assert.True(control.fullControl);
        CnInputManager.SetAxis("Horizontal", 0);

        // Two mines beside the player kill it. The shield is dropped with no parent but survives,
        // the death is broadcast once and blood is spawned.
        for (int i = 0; i < 2; i++)
            Object.Instantiate(Scenes.BuildMinePrefab(), player.transform.position + new Vector3(-1.5f, 0.4f), Quaternion.identity);
        EngineLoop.Run(1.2f);
        Assert.False(player);
        Assert.Null(shield.transform.parent);
        Assert.True(shield);
        Assert.Equal(1, listener.heard);
        Assert.NotNull(Object.FindObjectOfType<Blood>());
    }

    [Fact]
    public void Health_EnergyHitsCountAndZeroKillsEmptyHanded()
    {
        Scenes.BuildSceneServices();
        var health = player.GetComponent<PlayerHealth>();
        // Energy damage counts in full: 2 leaves 1, and the next hit kills the player, who holds
        // nothing, leaving blood.
        health.ApplyDamage(2, DamageType.Energy);
        EngineLoop.Step(1f / 60);
        Assert.Equal(1, health.Health);
        Assert.True(player);
        health.ApplyDamage(1, DamageType.Energy);
        EngineLoop.Step(1f / 60);
        Assert.False(player);
        Assert.NotNull(Object.FindObjectOfType<Blood>());
    }
}
