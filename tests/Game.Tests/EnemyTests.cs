/*
 * Checks enemy movement, alert states and weapons by building prefabs in code and stepping the
 * loop. Walker gives an enemy its layer, collider, Signal light, a detector aimed at the player
 * through DetectorTests.Detector, and forward and horizontal ground checks against the ground
 * mask. Missile and Turret assemble homing missiles and turrets with their launchers. Spawn places
 * a prefab clone, and Light reads its signal colour: red when alert, green when calm.
 */
using UnityEngine;
using Xunit;
using static DetectorTests;

public class EnemyTests : EngineTest
{
    private static readonly LayerMask Ground = Scenes.Mask(Scenes.GroundLayer);

    /// <summary>
    /// Every test here gets scene services before building its enemies.
    /// </summary>
    public EnemyTests() => Scenes.BuildSceneServices();

    private static GameObject Walker<D>(params object[] detector) where D : DetectorBase
    {
        var enemy = Scenes.Prefab("Enemy");
        enemy.layer = Scenes.EnemyLayer;
        enemy.AddComponent<BoxCollider2D>();
        Scenes.Child(enemy, "Signal").AddComponent<Signal>();
        Scenes.Child(enemy, "Body").AddComponent<SpriteSwitcher>();
        Detector<D>(enemy, detector);
        enemy.AddComponent<ForwardChecker>().Set("rayLength", .6f).Set("verticalSeparation", .6f).Set("collisionMask", Ground);
        enemy.AddComponent<HorizontalChecker>().Set("offset", new Vector2(0, -.4f)).Set("rayLength", 1f)
            .Set("horizontalSeparation", .8f).Set("collisionMask", Ground);
        return enemy;
    }

    private static void Floor() => Scenes.Box("Floor", new Vector2(0, -0.5f), new Vector2(40, 1));

    private static T Spawn<T>(GameObject prefab, float x, float y) where T : Component =>
        Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<T>();

    /// <summary>
    /// Reads the first SpriteRenderer found on the enemy or its children; Walker and Turret add the
    /// Signal child before any other child.
    /// </summary>
    private static Color Light(Component enemy) => enemy.GetComponentInChildren<SpriteRenderer>().color;

    [Fact]
    public void Job11_WalkingEnemies()
    {
        Floor();
        Scenes.Box("Wall", new Vector2(6, 2), new Vector2(1, 4));
        var player = Hover(-5, 0.5f);
        var prefab = Walker<FieldDetector>("viewRadius", 3f);
        prefab.AddComponent<BadHead>().Set("moveVelocity", 3f);
        var head = Spawn<BadHead>(prefab, 0, 0.5f);
        var body = head.GetComponent<Rigidbody2D>();

        EngineLoop.Run(1);
        // After 1 s of patrolling right at moveVelocity 3, the enemy is still passive.
        Assert.Equal(EnemyState.Passive, head.currentState);
        Assert.InRange(body.velocity.x, 2.8f, 3.1f);
        EngineLoop.Run(1.5f);
        // By 2.5 s it has reached the wall at x 5.5 and turned, with a negative x scale and
        // leftward speed.
        Assert.True(head.transform.localScale.x < 0 && body.velocity.x < 0);

        EngineLoop.Run(2f);
        Assert.Equal(EnemyState.Active, head.currentState);
        // Walking back, it sees the player at x -5, turns alert and charges faster than 4.
        Assert.True(body.velocity.x < -4);
        Assert.Equal(Color.red, Light(head));

        player.transform.position = new Vector3(0, 10);
        EngineLoop.Run(0.9f);
        Assert.Equal(EnemyState.Active, head.currentState);
        EngineLoop.Run(0.6f);
        // With the player gone, it stays alert for 0.9 s and is calm again by 1.5 s, back at
        // patrol speed.
        Assert.Equal(EnemyState.Passive, head.currentState);
        Assert.Equal(Color.green, Light(head));
        Assert.InRange(body.velocity.x, -3.5f, -2.5f);
    }

    [Fact]
    public void BadSlider_KeepsRunningIntoWalls_TurnsAtWallsAndEdgesWhenCalm()
    {
        // The floor spans x -3 to 20, so the slider can reach the wall at x 5.5 and the floor's
        // left edge.
        Scenes.Box("Floor", new Vector2(8.5f, -0.5f), new Vector2(23, 1));
        Scenes.Box("Wall", new Vector2(6, 2), new Vector2(1, 4));
        var player = Hover(4, 0.5f);
        var prefab = Walker<RayDetector>("direction", Vector2.right, "distance", 5f);
        prefab.AddComponent<BadSlider>();
        var slider = Spawn<BadSlider>(prefab, 0, 0.5f);

        EngineLoop.Run(1);
        Assert.Equal(EnemyState.Active, slider.currentState);
        player.transform.position = new Vector3(0, 10);
        EngineLoop.Run(0.8f);
        Assert.True(slider.transform.localScale.x > 0);
        // Still alert after the player leaves, it runs into the wall: its default 1-unit collider
        // stops its centre at 5.5 - 0.5 = 5.
        Assert.InRange(slider.transform.position.x, 4.9f, 5.1f);
        EngineLoop.Run(0.5f);
        Assert.Equal(EnemyState.Passive, slider.currentState);
        Assert.True(slider.transform.localScale.x < 0);
        EngineLoop.Run(3);
        Assert.True(slider.transform.localScale.x > 0);
        // Once calm it turns at the wall, walks left, and turns again at the floor edge at x -3,
        // so it ends between -2.8 and 0 facing right.
        Assert.InRange(slider.transform.position.x, -2.8f, 0);
    }

    [Fact]
    public void Frog_JumpsOncePerReload_LightGoesGreenLater()
    {
        Floor();
        var player = Hover(4, 0.5f);
        var prefab = Walker<FieldDetector>("viewRadius", 3f);
        var frog = prefab.AddComponent<Frog>();
        frog.jumpForce = new Vector2(1, 8);
        // The particle fields are set on the FrogParticles component the prefab already carries.
        prefab.GetComponent<FrogParticles>().Set("trailSmokeParticle", Scenes.Child(prefab, "Trail").AddComponent<ParticleSystem>())
            .Set("groundSmokeParticle", prefab.AddComponent<ParticleSystem>());
        frog = Spawn<Frog>(prefab, 0, 0.5f);

        EngineLoop.Run(0.5f);
        Assert.True(frog.transform.position.y > 1.5f);
        Assert.True(frog.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Equal(Color.red, Light(frog));
        EngineLoop.Run(2);
        // Two seconds later it is back on the floor, its centre half a unit above the floor top at
        // y 0.
        Assert.InRange(frog.transform.position.y, 0.4f, 0.6f);
        EngineLoop.Run(1);
        // It jumps again a second later, once per reload.
        Assert.True(frog.transform.position.y > 1);

        player.transform.position = new Vector3(0, 10);
        EngineLoop.Run(2.5f);
        Assert.Equal(Color.red, Light(frog));
        EngineLoop.Run(1);
        // The light stays red 2.5 s after the player leaves and turns green by 3.5 s.
        Assert.Equal(Color.green, Light(frog));
    }

    /// <summary>
    /// A gravity-free missile that detects the player within 0.5, treats ground as obstacles, and
    /// explodes by itself after time seconds, 5 by default.
    /// </summary>
    private static GameObject Missile(float time = 5)
    {
        var missile = Scenes.Prefab("Missile");
        missile.AddComponent<Rigidbody2D>().gravityScale = 0;
        Detector<CircleDetector>(missile, "radius", .5f);
        missile.AddComponent<DamageDealer>();
        missile.AddComponent<HomingMissile>()
            .Set("explosionMask", Scenes.Mask(Scenes.PlayerLayer))
            .Set("obstacleMask", Ground)
            .Set("autoExplosionTime", time)
            .Set("trailParticlePrefab", Scenes.Prefab("Trail").AddComponent<ParticleSystem>());
        return missile;
    }

    [Fact]
    public void MissileSlider_HoversDropsAndFires()
    {
        Floor();
        var player = Hover(6, 1);
        var prefab = Walker<FieldDetector>("viewRadius", 3f);
        prefab.AddComponent<MissileSlider>();
        prefab.GetComponent<GravityPillow>().Set("repulsion", .5f);
        prefab.GetComponent<MissileSliderParticles>().Set("groundSmokeParticle", prefab.AddComponent<ParticleSystem>());
        Scenes.Child(prefab, "Launcher").AddComponent<BulletLauncher>().Set("bulletPrefab", Missile());
        var slider = Spawn<MissileSlider>(prefab, 0, 1);
        var pillow = slider.GetComponent<GravityPillow>();

        EngineLoop.Run(0.6f);
        Assert.True(pillow.enabled);
        // For 0.6 s the pillow holds the slider near its spawn height of 1.
        Assert.InRange(slider.transform.position.y, 0.8f, 1.2f);
        EngineLoop.Run(0.6f);
        // By 1.2 s the pillow is off and the slider has dropped.
        Assert.False(pillow.enabled);
        EngineLoop.Run(0.5f);
        Assert.Same(player.transform, Object.FindObjectOfType<HomingMissile>().target);
        player.transform.position = new Vector3(9, 1);
        EngineLoop.Run(0.2f);
        Assert.False(pillow.enabled);
        EngineLoop.Run(0.8f);
        Assert.True(pillow.enabled);
        // One missile hit takes the player from 3 to 2.
        Assert.Equal(2, player.GetComponent<PlayerHealth>().Health);
        player.transform.position = new Vector3(0, 10);
        EngineLoop.Step(0.02f);
        Assert.Equal(Color.green, Light(slider));
    }

    /// <summary>
    /// The launcher of type L is nested under a Gun child and gets reloadTime plus the bullet under
    /// the given field name; the script is given that Gun as its gun unless it is a
    /// StaticParticleTurret.
    /// </summary>
    private static T Turret<T, L>(float x, float reloadTime, string field, object bullet) where T : MonoBehaviour where L : MonoBehaviour
    {
        var turret = Scenes.Prefab("Turret");
        Detector<CircleDetector>(turret, "radius", 5f);
        Scenes.Child(turret, "Signal").AddComponent<Signal>();
        var gun = Scenes.Child(turret, "Gun");
        Scenes.Child(gun, "Launcher").AddComponent<L>().Set("reloadTime", reloadTime).Set(field, bullet);
        var script = turret.AddComponent<T>();
        if (!(script is StaticParticleTurret)) script.Set("gun", gun.transform);
        return Spawn<T>(turret, x, 0);
    }

    /// <summary>
    /// Child 0 is the Signal and child 1 the Gun, in the order Turret creates them.
    /// </summary>
    private static Transform Gun(Component turret) => turret.transform.GetChild(1);

    [Fact]
    public void Job12_TurretsAndMissiles()
    {
        var player = Hover(3, 3);
        var health = player.GetComponent<PlayerHealth>();
        var turret = Turret<LauncherTurret, BulletLauncher>(0, 3, "bulletPrefab", Missile());
        var launcher = turret.GetComponentInChildren<BulletLauncher>();

        EngineLoop.Run(0.25f);
        // The player at (3, 3) is about 4.24 away, inside the 5-unit radius; after 0.25 s the gun
        // has turned 12 to 18 degrees from up toward it.
        Assert.InRange(Vector2.Angle(Gun(turret).up, Vector2.up), 12, 18);
        Assert.Null(Object.FindObjectOfType<HomingMissile>());
        EngineLoop.Run(0.6f);
        var missile = Object.FindObjectOfType<HomingMissile>();
        Assert.Same(player.transform, missile.target);
        Assert.False(launcher.isReady);
        EngineLoop.Run(1.5f);
        Assert.True(missile == null);
        // The first missile hits within 1.5 s, taking health from 3 to 2.
        Assert.Equal(2, health.Health);
        EngineLoop.Run(3);
        // The 3 s reload then lets a second missile take it to 1.
        Assert.Equal(1, health.Health);
    }

    [Fact]
    public void Missile_IgnoresWhatItSeesAtLaunch_BlowsUpByItself_WallsShield()
    {
        var near = Hover(0.8f, 0).GetComponent<PlayerHealth>();
        var shielded = Hover(-2, 0).GetComponent<PlayerHealth>();
        Scenes.Box("Wall", new Vector2(-1, 1), new Vector2(0.2f, 4));
        var missile = Object.Instantiate(Missile(1));
        EngineLoop.Run(0.9f);
        // The player at x 0.8 is already nearby at launch, yet the missile survives until its 1 s
        // autoExplosionTime.
        Assert.True(missile != null);
        EngineLoop.Run(0.2f);
        Assert.True(missile == null);
        Assert.Equal(2, near.Health);
        // Its explosion hurts the near player, while the wall at x -1 shields the player at x -2.
        Assert.Equal(3, shielded.Health);
    }

    [Fact]
    public void ParticleTurrets_FireWhenReady_HoldTheGunAfterAMiss()
    {
        var player = Hover(0, 3);
        string shots = "";
        // Builds a particle turret with a 1 s reload and appends name to shots each time its
        // launcher fires.
        T Launcher<T>(float x, string name) where T : MonoBehaviour
        {
            var turret = Turret<T, ParticleLauncher>(x, 1, "bulletParticle", new GameObject().AddComponent<ParticleSystem>());
            turret.GetComponentInChildren<ParticleLauncher>().OnLauncherShoot += () => shots += name;
            return turret;
        }
        var still = Launcher<StaticParticleTurret>(2, "S");
        var turret = Launcher<ParticleTurret>(-2, "P");

        EngineLoop.Step(0.02f);
        Assert.Equal("S", shots);
        Assert.Equal(Color.red, Light(still));
        EngineLoop.Run(0.7f);
        // The still turret fires on the first step; the aiming turret has fired by about 0.72 s.
        Assert.Equal("SP", shots);
        EngineLoop.Run(0.5f);
        // A second shot from the still turret follows its 1 s reload.
        Assert.Equal("SPS", shots);
        Assert.Equal(Color.green, Light(still));

        player.transform.position = new Vector3(0, 20);
        EngineLoop.Step(0.02f);
        var aim = Gun(turret).rotation;
        EngineLoop.Run(0.4f);
        // After losing the player, the aiming turret keeps its gun rotation for 0.4 s with its
        // light red.
        Assert.Equal(aim, Gun(turret).rotation);
        Assert.Equal(Color.red, Light(turret));
        EngineLoop.Run(0.3f);
        Assert.Equal(Color.green, Light(turret));
        // By 0.7 s it is calm and the gun moves again.
        Assert.NotEqual(aim, Gun(turret).rotation);

        player.transform.position = new Vector3(0, 3);
        EngineLoop.Run(0.55f);
        player.transform.position = new Vector3(0, 20);
        EngineLoop.Step(0.02f);
        aim = Gun(turret).rotation;
        EngineLoop.Run(0.2f);
        // After a shorter chase the gun is again held still once the player leaves.
        Assert.Equal(aim, Gun(turret).rotation);
    }
}
