/*
 * Checks procedural maps and the level flow built on them. Job8 inspects one generated map: chunk
 * and connection layout, ground and background tiles, spawn and exit rooms, wire connectivity,
 * reproducibility by seed and extra enemy patterns. Job9 plays the generated level from spawn
 * through a coin, a death and respawn, to the exit and the saved result. The last two tests cover
 * pattern placement rules and how an out-of-range complexity picks a preset.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CnControls;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GeneratorTests : EngineTest
{
    /// <summary>
    /// Reads a non-public instance field of Generator by reflection.
    /// </summary>
    static T Get<T>(Generator g, string field) =>
        (T)typeof(Generator).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);

    /// <summary>
    /// Prepares presets at complexity 2, registers a scene whose builder makes the map with the
    /// given seed, and returns the map once loading has run that builder.
    /// </summary>
    static TilemapGenerator Map(int seed)
    {
        TilemapGenerator map = null;
        var presets = Scenes.BuildPresets();
        presets.Init(2);
        SceneManager.AddScene("Map", () => map = Scenes.BuildMap(presets, seed));
        SceneManager.LoadScene("Map");
        return map;
    }

    static STETilemap Layer(Component map, string name) => map.GetComponent<TilemapGroup>().FindTilemapByName(name);

    static int Brush(STETilemap t, Vector2Int c) => Tileset.GetBrushIdFromTileData(t.GetTileData(c));

    /// <summary>
    /// Writes every tilemap's tile data row by row, with '|' after each map, so two maps can be
    /// compared as strings.
    /// </summary>
    static string Tiles(Component map)
    {
        var s = new System.Text.StringBuilder();
        map.GetComponent<TilemapGroup>().IterateTilemapWithAction(t =>
        {
            for (int y = t.MinGridY; y <= t.MaxGridY; y++)
                for (int x = t.MinGridX; x <= t.MaxGridX; x++) s.Append(t.GetTileData(x, y));
            s.Append('|');
        });
        return s.ToString();
    }

    [Fact]
    public void Job8_MapGeneration()
    {
        var map = Map(5);
        var chunkMap = Get<ChunkMap>(map, "chunks");
        var chunks = chunkMap.values.ToList();
        var links = Get<List<Connection>>(map, "connections");
        // Seed 5 at complexity 2 yields 5 chunks joined by 4 connections.
        Assert.Equal((5, 4), (chunks.Count, links.Count));
        for (int i = 0; i < 4; i++)
            Assert.True(links[i].connectionBounds is var p && p.width >= 3 && p.height >= 3 && p.Overlaps(chunks[i].roomBounds) && p.Overlaps(chunks[i + 1].roomBounds));

        var ground = Layer(map, "Ground");
        var open = chunks.Select(c => c.roomBounds).Concat(links.Select(l => l.connectionBounds)).ToList();
        var b = chunkMap.bounds;
        // Chunk bounds are scaled by 16 across and 12 up, and the scan reaches 2 cells below and
        // left of that and 17 or 13 cells past the max, so the outer walls are checked too.
        for (int x = b.xMin * 16 - 2; x < b.xMax * 16 + 18; x++)
            for (int y = b.yMin * 12 - 2; y < b.yMax * 12 + 14; y++)
            {
                var cell = new Vector2Int(x, y);
                bool inside = open.Any(r => r.Contains(cell));
                // Brush 0 means no ground tile: every room or connection cell is open with
                // background behind it, and every other cell is ground.
                Assert.Equal(inside ? 0 : Scenes.GroundBrush, Brush(ground, cell));
                if (inside) Assert.Equal(Scenes.BackgroundBrush, Brush(Layer(map, "Background"), cell));
            }

        var spawn = Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.CompareTag("Respawn")).parent.position;
        var exit = Assert.Single(Object.FindObjectsOfType<Exit>()).transform.parent.position;
        foreach (var (corner, room) in new[] { (spawn, chunks[0].roomBounds), (exit, chunks[4].roomBounds) })
        {
            var c = new Vector2Int((int)corner.x, (int)corner.y);
            // The spawn and exit corners must each leave a 7x5 block, from the corner to corner
            // plus (6, 4), inside the first and last rooms.
            Assert.True(room.Contains(c) && room.Contains(c + new Vector2Int(6, 4)));
        }

        var wires = Layer(map, "Wires");
        // Flood fill over wire tiles in four directions from the first chunk's wire connection;
        // every chunk's connection must be reached.
        var reached = new HashSet<Vector2Int> { chunks[0].wireConnection };
        var todo = new Stack<Vector2Int>(reached);
        while (todo.Count > 0)
        {
            var c = todo.Pop();
            foreach (var d in new[] { new Vector2Int(0, 1), new Vector2Int(0, -1), new Vector2Int(1, 0), new Vector2Int(-1, 0) })
                if (Brush(wires, c + d) == Scenes.WiresBrush && reached.Add(c + d)) todo.Push(c + d);
        }
        Assert.All(chunks, c => Assert.Contains(c.wireConnection, reached));

        string tiles = Tiles(map);
        Assert.Equal(tiles, Tiles(Map(5)));
        // The same seed must reproduce the tiles exactly and a different seed must not; map now
        // holds the seed-6 map.
        Assert.NotEqual(tiles, Tiles(map = Map(6)));

        int mines = Object.FindObjectsOfType<ExplodingMine>().Length;
        map.chunkEnemies = new ChunkPattern[0];
        map.roomEnemies = new[] { Scenes.MinePattern(1) };
        map.roomEnemies[0].expand = 1;
        map.FullGanerateMap();
        // With chunk enemies cleared and a one-mine room pattern expanded by 1, regenerating must
        // add mines.
        Assert.True(Object.FindObjectsOfType<ExplodingMine>().Length > mines);
    }

    [Fact]
    public void Job9_GeneratedLevel()
    {
        Scenes.Register();
        SceneManager.LoadScene("Generator");
        EngineLoop.Step(1f / 60);
        // One step after loading, the toast shows the level title.
        Assert.Equal("Level 1", Object.FindObjectOfType<Toast>().GetComponentInChildren<Text>().text);
        var spawn = GameObject.FindGameObjectWithTag("Respawn").transform.position;
        var player = Object.FindObjectOfType<Player>();
        Assert.True(Vector3.Distance(spawn, player.transform.position) < 0.05f);

        var exit = Object.FindObjectOfType<Exit>().transform.position;
        // Picks the coin farthest from the exit and places the player above its parent.
        var coin = Object.FindObjectsOfType<Coin>().OrderBy(c => Vector3.Distance(c.transform.position, exit)).Last();
        player.transform.position = coin.transform.parent.position + new Vector3(0.5f, 1);
        EngineLoop.Run(0.2f);
        Assert.True(coin == null);

        // Damage of 3 kills the player outright.
        player.GetComponent<PlayerHealth>().ApplyDamage(3, DamageType.Normal);
        // Presses Jump for one step and releases without stepping, so the release takes effect in
        // the next step run.
        void Jump()
        {
            CnInputManager.SetButton("Jump", true);
            EngineLoop.Step(1f / 60);
            CnInputManager.SetButton("Jump", false);
        }
        EngineLoop.Run(0.2f);
        Jump();
        Assert.Null(Object.FindObjectOfType<Player>());
        EngineLoop.Run(0.4f);
        Jump();
        player = Object.FindObjectOfType<Player>();
        // After death, a jump 0.2 s later leaves no Player, and a second jump 0.4 s later brings
        // one back at the spawn point.
        Assert.True(Vector3.Distance(spawn, player.transform.position) < 0.05f);

        player.transform.position = exit;
        EngineLoop.Run(0.1f);
        Assert.Equal("PostLevel", SceneManager.GetActiveScene().name);
        Assert.Equal((1, 1, 2), (Mail.GetPackage("Coins", 0), Mail.GetPackage("Deaths", 0), Mail.GetPackage("LevelNumber", 0)));
        Assert.Equal(1, GameManager.Data.main.coins);
        // Reaching the exit loads PostLevel with one coin, one death and the next level number,
        // and writes the coin count to game.json in the test's own data folder.
        Assert.Contains("\"coins\":1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "game.json")));
    }

    [Fact]
    public void PatternsKeepChanceReservedRectsAndArea()
    {
        var group = new GameObject("Map").AddComponent<TilemapGroup>();
        var ground = Scenes.Child(group.gameObject, "Ground").AddComponent<STETilemap>();
        var patterns = group.gameObject.AddComponent<PatternGenerator>();
        // Tries to fill the 3x3 area at (x, 0) with a size x size all-ground pattern at the given
        // chance, passing reserved rects and the overstep flag, and returns the rects placed.
        List<RectInt> Apply(int x, int size, float chance, List<RectInt> reserved = null, bool overstep = false) =>
            patterns.FindAndApplyPatternsOnArea(new RectInt(x, 0, 3, 3),
                Scenes.ChunkPattern(ChunkType.Room, "Ground", new Vector2Int(size, size), new int[size * size],
                    Enumerable.Repeat(Scenes.GroundBrush, size * size).ToArray(), null, chance), group, reserved, false, overstep);
        // Counts filled cells in a width x 4 block from (x, 0); uint.MaxValue marks an empty cell.
        int Filled(int x, int width) => Enumerable.Range(0, width * 4).Count(i => ground.GetTileData(x + i % width, i / width) != uint.MaxValue);

        Assert.Empty(Apply(0, 1, 0));
        // At chance 1 a single 2x2 fits in the 3x3 area, and one 1x1 pattern is placed five times.
        Assert.Equal(new[] { new RectInt(0, 0, 2, 2) }, Apply(0, 2, 1));
        Assert.Equal(5, Apply(0, 1, 1).Count);

        Assert.Equal(4, Apply(10, 2, 1, null, true).Count);
        // With overstep, four 2x2 placements fill all 16 cells of the 4x4 block at x 10 to 13, one
        // column and one row past the area.
        Assert.Equal(16, Filled(10, 4));

        var reserved = new List<RectInt> { new RectInt(20, 0, 2, 2) };
        var placed = Apply(20, 1, 1, reserved);
        Assert.Equal(5, placed.Count);
        // The 2x2 reservation leaves 9 - 4 = 5 free cells, and all five take a 1x1 pattern outside
        // it.
        Assert.DoesNotContain(placed, r => r.Overlaps(reserved[0]));
    }

    [Fact]
    public void ComplexityOutsideThePresetsTakesTheNearestEnd()
    {
        var presets = Scenes.BuildPresets();
        presets.Init(-3);
        Assert.Equal(3, presets.chunkCount);
        presets.Init(9);
        // Complexity below the presets takes the lowest preset's 3 chunks, and above them the
        // highest preset's 5.
        Assert.Equal(5, presets.chunkCount);
    }
}
