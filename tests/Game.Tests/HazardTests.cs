/*
 * Tests the game's hazards and damage helpers by building each prefab in code with the Scenes
 * helpers, placing it among players on a 40-unit floor and advancing simulated time with
 * EngineLoop. Assertions then read player health, colours, positions and counts of spawned objects
 * by name. Players start with a fixed health, so each damage check is a subtraction from it.
 */
using System.Linq;
using CnControls;
using UnityEngine;
using Xunit;

public class HazardTests : EngineTest
{
    /// <summary>
    /// Only the player layer, so the detectors and blasts built here react to players alone.
    /// </summary>
    static readonly LayerMask Players = Scenes.Mask(Scenes.PlayerLayer);

    public HazardTests()
    {
        Scenes.BuildSceneServices();
        // The floor is 40 wide and centred at y -0.5, so its top is y 0 and it spans x -20 to 20.
        Scenes.Box("Floor", new Vector2(0, -0.5f), new Vector2(40, 1));
    }

    /// <summary>
    /// Spawns a player at (x, 1), just above the floor, with maxHealth set so damage checks can
    /// subtract from a known start.
    /// </summary>
    static GameObject Player(float x, int health = 10)
    {
        var player = Object.Instantiate(Scenes.BuildPlayerPrefab("Player"), new Vector3(x, 1), Quaternion.identity);
        player.GetComponent<PlayerHealth>().Set("maxHealth", health);
        return player;
    }

    static int Health(GameObject player) => player.GetComponent<PlayerHealth>().Health;

    /// <summary>
    /// Matches exact names, so spawned copies are counted as "Name(Clone)".
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    static T Copy<T>(T prefab, float x = 0, float y = 0.5f) where T : Object =>
        Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity);

    /// <summary>
    /// The beam runs from (-3, 1) to (3, 1) at player height. Its renderer and detector start
    /// disabled, and their enabled flags show when the beam is on.
    /// </summary>
    static StaticLaser Laser(float delay)
    {
        var laser = Scenes.Prefab("Laser");
        Scenes.Child(laser, "Sparkles").AddComponent<ParticleSystem>();
        var line = laser.AddComponent<LineRenderer>();
        line.SetPosition(0, new Vector3(-3, 1));
        line.SetPosition(1, new Vector3(3, 1));
        line.enabled = false;
        var detector = laser.AddComponent<LineDetector>();
        detector.targetMask = Players;
        detector.enabled = false;
        laser.AddComponent<Laser>();
        // The first OnEnable takes its phase from the clock: start 0.1 s into the 2 s cycle.
        EngineLoop.Step(2.1f - Time.time % 2);
        return Object.Instantiate(laser.AddComponent<StaticLaser>().Set("delay", delay).Set("activeTime", 1f).Set("sleepTime", 1f));
    }

    [Fact]
    public void Job13_Lasers()
    {
        // With delay 0.5 the beam is off at 0.4 s and on by 0.7 s, taking the player at x 0 from 3
        // to 2 health.
        var player = Player(0, 3);
        var laser = Laser(0.5f);
        var line = laser.GetComponent<LineRenderer>();
        EngineLoop.Run(0.4f);
        Assert.False(laser.working || line.enabled);
        EngineLoop.Run(0.3f);
        Assert.True(laser.working && line.enabled);
        Assert.Equal(2, Health(player));
        EngineLoop.Run(1f);
        Assert.False(laser.working || line.enabled);

        // After a second disabled the laser resumes: it is on within 0.3 s, takes health from 2 to
        // 1, and is off again within 0.6 s.
        laser.gameObject.SetActive(false);
        EngineLoop.Run(1f);
        laser.gameObject.SetActive(true);
        EngineLoop.Run(0.3f);
        Assert.True(laser.working);
        Assert.Equal(1, Health(player));
        EngineLoop.Run(0.6f);
        Assert.False(laser.working);
    }

    [Fact]
    public void Laser_ReenabledInSleepSwitchesOffAndHurtsOnlyOnTheBeam()
    {
        var player = Player(0);
        var aside = Player(5);
        var laser = Laser(0);
        EngineLoop.Run(0.3f);
        // Re-enabled after a second away, the laser must be dark one frame later. When the beam
        // returns, only the player at x 0 loses health, since x 5 lies outside -3 to 3.
        laser.gameObject.SetActive(false);
        EngineLoop.Run(1f);
        laser.gameObject.SetActive(true);
        EngineLoop.Step(1f / 60);
        Assert.False(laser.working || laser.GetComponent<LineRenderer>().enabled);
        EngineLoop.Run(0.7f);
        Assert.True(laser.working);
        Assert.Equal(8, Health(player));
        Assert.Equal(10, Health(aside));
    }

    [Fact]
    public void Job14_MinesAndBombs()
    {
        // A thin wall at x -1 stands between the player at -1.8 and the mine, which ends up at x
        // 0. The player at 1.2 has a clear line to it.
        Scenes.Box("Cover", new Vector2(-1, 1), new Vector2(0.2f, 2));
        var open = Player(1.2f);
        var covered = Player(-1.8f);
        Scenes.MinePattern(1).pattern.prefab.GetComponent<MineEnemyInfo>().Spawn(new Vector2(-0.5f, -1.6f));
        var mine = Object.FindObjectOfType<ExplodingMine>();
        Assert.True(new Vector3(0, 0.4f) == mine.transform.position);
        // At 0.5 s the mine shows red and nobody is hurt yet. By 1.1 s it is gone after one
        // explosion that cost the open player 3 and pushed both players outward.
        EngineLoop.Run(0.5f);
        Assert.Equal(Color.red, mine.GetComponentInChildren<SpriteRenderer>().color);
        Assert.Equal(10, Health(open));
        EngineLoop.Run(0.6f);
        Assert.True(mine == null);
        Assert.Equal(1, Count("Explosion(Clone)"));
        Assert.Equal(7, Health(open));
        Assert.Equal(10, Health(covered));
        Assert.True(open.transform.position.x > 1.3f && covered.transform.position.x < -1.9f);
    }

    [Fact]
    public void ElectroMine_ArmsOnSightCanBeDisarmedAndHurtsAllNear()
    {
        // The player at -2 alone leaves the light unarmed for 1.5 s; one appearing at 1.2 arms it.
        var behind = Player(-2);
        var prefab = Scenes.Prefab("Electro");
        Scenes.Child(prefab, "Signal").AddComponent<Signal>();
        prefab.AddComponent<FieldDetector>().targetMask = Players;
        var electro = prefab.AddComponent<ElectroMine>().Set("dischargePrefab", Scenes.Prefab("Discharge").AddComponent<ParticleSystem>());
        electro.explosionMask = Players;
        // Energy damage of 2, so each discharged player goes from 10 to 8.
        prefab.GetComponent<DamageDealer>().Set("damage", 2).Set("damageType", DamageType.Energy);
        var mine = Copy(electro);
        var light = mine.GetComponentInChildren<SpriteRenderer>();
        EngineLoop.Run(1.5f);
        Assert.NotEqual(Color.red, light.color);

        var ahead = Player(1.2f);
        EngineLoop.Run(0.5f);
        Assert.Equal(Color.red, light.color);
        mine.Deactivate();
        Assert.Equal(Color.green, light.color);
        EngineLoop.Run(1f);
        Assert.Equal(10, Health(ahead));

        // Two ActivateImmidiatly calls give one discharge and destroy the mine within a frame; the
        // discharge hurts players on both sides.
        mine.ActivateImmidiatly();
        mine.ActivateImmidiatly();
        EngineLoop.Step(1f / 60);
        Assert.True(mine == null);
        Assert.Equal(1, Count("Discharge(Clone)"));
        Assert.Equal(8, Health(ahead));
        Assert.Equal(8, Health(behind));
    }

    [Fact]
    public void ExplosionBox_BlowsUpOnceAfterItIsKilled()
    {
        var player = Player(1.5f);
        var prefab = Scenes.Prefab("Crate");
        var hitbox = prefab.AddComponent<BoxCollider2D>();
        prefab.AddComponent<Rigidbody2D>().isKinematic = true;
        // With destoyOnDie off, the killed crate stays in the scene until its delayed blast.
        prefab.AddComponent<EnemyHealth>().Set("maxHealth", 1).Set("destoyOnDie", false);
        prefab.AddComponent<ExplosionBox>().Set("hitbox", hitbox).Set("repulsionMask", Players).explosionMask = Players;
        prefab.GetComponent<DamageDealer>().Set("damage", 3);
        var box = Copy(prefab.GetComponent<EnemyHealth>());
        EngineLoop.Step(1f / 60);
        // A hit on the dead crate starts no second Big Explosion. The blast follows between 0.9 s
        // and 1.1 s, costing 3 health and pushing the player past x 1.6.
        box.ApplyDamage(1, DamageType.Normal);
        box.ApplyDamage(1, DamageType.Normal);
        Assert.Equal(1, Count("Big Explosion(Clone)"));
        Assert.False(box.GetComponent<BoxCollider2D>().enabled);
        EngineLoop.Run(0.9f);
        Assert.Equal(10, Health(player));
        EngineLoop.Run(0.2f);
        Assert.True(box == null);
        Assert.Equal(1, Count("Explosion(Clone)"));
        Assert.Equal(7, Health(player));
        Assert.True(player.transform.position.x > 1.6f);
    }

    [Fact]
    public void UpsideBomb_LinksItsBombsWithLasers()
    {
        var player = Player(0, 100);
        var prefab = Scenes.Prefab("Upside Bomb");
        // Looking 5 units down from y 4 reaches the player standing on the floor.
        prefab.AddComponent<RayDetector>().Set("distance", 5f).Set("direction", Vector2.down).targetMask = Players;
        var link = Scenes.Prefab("Link");
        link.AddComponent<Laser>().GetComponent<LineDetector>().targetMask = Players;
        var bomb = prefab.AddComponent<UpsideBomb>();
        bomb.bombs = Scenes.Child(prefab, "Bombs").AddComponent<ParticleSystem>();
        bomb.bombConnector = prefab.AddComponent<BombConnector>()
            .Set("pointEndsPrefab", Scenes.Prefab("End").AddComponent<ParticleSystem>())
            .Set("sparklesPrefab", Scenes.Prefab("Sparkles").AddComponent<ParticleSystem>())
            .Set("laserBodyPrefab", link.GetComponent<LineRenderer>());
        bomb = Copy(bomb, 0, 4);
        // The bomb is still Passive with its particles playing at 3.9 s, and is Active by 4.1 s.
        EngineLoop.Run(3.9f);
        Assert.True(bomb.bombs.isPlaying);
        Assert.Equal(EnemyState.Passive, bomb.currentState);
        EngineLoop.Run(0.2f);
        Assert.Equal(EnemyState.Active, bomb.currentState);
        var bombs = new ParticleSystem.Particle[100];
        bomb.bombs.GetParticles(bombs);
        var links = Object.FindObjectsOfType<LineDetector>();
        // Expects 14 to 16 links, with the first one found joining particle 1 to particle 0.
        Assert.InRange(links.Length, 14, 16);
        Assert.Equal((Vector2)bombs[1].position, links[0].Start);
        Assert.Equal((Vector2)bombs[0].position, links[0].End);
        // Placing the player 0.9 below the first link's midpoint puts it in the beam. Afterwards
        // the bomb is Passive again with at most two particles left.
        player.transform.position = (links[0].Start + links[0].End) / 2 + Vector2.down * 0.9f;
        EngineLoop.Run(0.5f);
        Assert.True(Health(player) < 100);
        Assert.Equal(EnemyState.Passive, bomb.currentState);
        Assert.InRange(bomb.bombs.GetParticles(bombs), 0, 2);
    }

    [Fact]
    public void Job15_EnemyHealthAndDamage()
    {
        var listener = new GameObject("Listener").AddComponent<Listener>();
        var player = Player(0, 3);
        var prefab = Scenes.Prefab("Enemy");
        prefab.AddComponent<Rigidbody2D>().isKinematic = true;
        prefab.AddComponent<BoxCollider2D>().isTrigger = true;
        prefab.AddComponent<DamageDealer>();
        // A kinematic trigger at x 2 with 2 health; sendEvent makes its death reach the listener
        // as "died".
        var enemy = Copy(prefab.AddComponent<EnemyHealth>().Set("maxHealth", 2).Set("sendEvent", true), 2);
        // Running right for a second carries the player through the enemy past x 3, losing one
        // health on the way.
        CnInputManager.SetAxis("Horizontal", 1);
        EngineLoop.Run(1f);
        Assert.True(player.transform.position.x > 3);
        Assert.Equal(2, Health(player));

        enemy.ApplyDamage(1, DamageType.Normal);
        Assert.Equal(1, enemy.Health);
        // The camera position is captured before the killing hit to show that the death moves the
        // camera. The enemy object itself goes one frame later.
        var camera = CameraFollow.sceneInstance.transform.position;
        enemy.ApplyDamage(1, DamageType.Normal);
        Assert.Equal(1, Count("Big Explosion(Clone)"));
        Assert.Equal(new[] { "died" }, listener.heard);
        EngineLoop.Step(1f / 60);
        Assert.True(enemy == null);
        Assert.NotEqual(camera, CameraFollow.sceneInstance.transform.position);
    }

    [Fact]
    public void DamageDealer_LeavesBodiesWithoutHealthAlone()
    {
        var dealer = new GameObject("Dealer").AddComponent<DamageDealer>();
        int applied = 0;
        dealer.OnDamageApplied += () => applied++;
        // Neither null nor a body without health raises OnDamageApplied.
        dealer.ApplyDamage(null);
        dealer.ApplyDamage(new GameObject("Rock").AddComponent<Rigidbody2D>());
        Assert.Equal(0, applied);
    }

    [Fact]
    public void Signal_MissesAfterItsDelayUnlessSeenAgain()
    {
        var light = new GameObject("Signal").AddComponent<Signal>().GetComponent<SpriteRenderer>();
        var signal = light.GetComponent<Signal>();
        // Detecting again within Miss(0.5) cancels the miss, so the light stays red at 0.8 s.
        // Without a new detection, Miss(0.2) turns it green within 0.3 s.
        signal.Detection();
        signal.Miss(0.5f);
        EngineLoop.Run(0.3f);
        signal.Detection();
        EngineLoop.Run(0.5f);
        Assert.Equal(Color.red, light.color);
        signal.Miss(0.2f);
        EngineLoop.Run(0.3f);
        Assert.Equal(Color.green, light.color);
    }
}
