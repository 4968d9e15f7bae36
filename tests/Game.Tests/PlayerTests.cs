using CnControls;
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
        Scenes.Box("Wall", new Vector2(6.5f, 10), new Vector2(1, 20));
        player = Object.Instantiate(Scenes.BuildPlayerPrefab("Player"), new Vector3(0, 1), Quaternion.identity);
        control = player.GetComponent<Player>();
        controller = player.GetComponent<Controller2D>();
        body = player.GetComponent<Rigidbody2D>();
        EngineLoop.Run(0.5f);
    }

    [Fact]
    public void Job1_PlayerMovement()
    {
        Assert.True(controller.collisions.below);
        Assert.Equal(PlayerState.Standing, control.state);

        CnInputManager.SetAxis("Horizontal", 1);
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

        CnInputManager.SetAxis("Horizontal", 0);
        CnInputManager.SetButton("Jump", true);
        EngineLoop.Step(1f / 60);
        CnInputManager.SetButton("Jump", false);
        Assert.Equal(PlayerState.WallJumping, control.state);
        EngineLoop.Run(0.2f);
        Assert.True(body.velocity.x < 0);
        Assert.True(player.transform.position.x < 5.3f);
        CnInputManager.SetAxis("Horizontal", 0);
    }
}
