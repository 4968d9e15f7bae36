/*
 * Builds a tile map in layers on top of the chunk and connection layout made by the base Generate
 * call. Ground is first filled over every chunk with a margin, then rooms and connections are
 * carved out. Pattern sets are then stamped over the whole map, over each chunk's area or over
 * each room's area. Room environment rects are collected as reserved space for later passes, and
 * chunk environment rects are stored on each chunk and linked by wires. Finally every cell without
 * ground gets a background tile, and the meshes are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using Random = UnityEngine.Random;


[RequireComponent(typeof(TilemapGroup))]
[RequireComponent(typeof(PatternGenerator))]
public class TilemapGenerator : Generator
{
    /// <summary>
    /// When set, seed re-seeds UnityEngine.Random before generation, so draws from it repeat across
    /// runs.
    /// </summary>
    [SerializeField] private bool useSeed;
    [SerializeField] private int seed;
    /// <summary>
    /// groundId, backgroundId and wiresId are brush ids. They are written into tiles and compared
    /// against existing tiles to tell ground and wires apart.
    /// </summary>
    [SerializeField] private int groundId;
    [SerializeField] private int backgroundId;
    [SerializeField] private int wiresId;
    [Header("Patterns")] public ChunkPattern[] mapGround;
    public ChunkPattern[] chunkGround;
    public ChunkPattern[] roomGround;
    public ChunkPattern[] chunkEnvironment;
    public ChunkPattern[] roomEnvironment;
    public ChunkPattern[] chunkEnemies;
    public ChunkPattern[] roomEnemies;
    public ChunkPattern[] mapWires;
    public ChunkPattern[] mapCleaners;
    public ChunkPattern[] mapCoins;

    private TilemapGroup tilemapGroup;
    private PatternGenerator patternGenerator;
    private const string backgroundLayerName = "Background";
    private const string environmentLayerName = "Environment";
    private const string wiresLayerName = "Wires";
    private const string groundLayerName = "Ground";

    private void Awake()
    {
        if (enabled)
        {
            // Disabled components skip generation on load; the context menu entry can still run it
            // in the editor.
            FullGanerateMap();
        }
    }

    private void Start()
    {
    }

    [ContextMenu("Generate")]
    public void FullGanerateMap()
    {
        tilemapGroup = GetComponent<TilemapGroup>();
        patternGenerator = GetComponent<PatternGenerator>();
        // Clearing the previous layout, patterns and every tilemap lets the generator be run
        // repeatedly without stacking results.
        connections.Clear();
        chunks.Clear();
        patternGenerator.Clear();

        tilemapGroup.IterateTilemapWithAction(tilemap => { tilemap.ClearMap(); });

        if (useSeed)
        {
            Random.InitState(seed);
        }

        // The order matters: ground must exist before rooms and connections are carved from it,
        // and FillBackground runs last so it sees the final ground.
        Generate();
        FillGround();
        DrawRooms();
        DrawConnections();

        DrawPatternsOnMapArea(mapGround);
        DrawPatternsOnChunkArea(chunkGround);
        DrawPatternsOnRoomArea(roomGround);

        DrawPatternsOnMapArea(mapCleaners);
        DrawPatternsOnChunkArea(chunkEnemies);
        DrawPatternsOnRoomArea(roomEnemies);

        // Rects placed by room environment patterns go into reserved, which is then passed to the
        // chunk environment and coin passes.
        List<RectInt> reserved = new List<RectInt>();
        DrawPatternsOnRoomArea(roomEnvironment, reserved);
        DrawEnvironment(chunkEnvironment, reserved);
        DrawWires();

        DrawPatternsOnMapArea(mapWires);
        DrawPatternsOnMapArea(mapCoins, reserved);
        FillBackground();

        tilemapGroup.IterateTilemapWithAction(tilemap => { tilemap.UpdateMeshImmediate(); });
        GC.Collect();
    }


    /// <summary>
    /// For each enabled pattern, finds chunks whose type is among the pattern's selected elements
    /// and applies the pattern inside each room rect, grown by pattern.expand. Placed rects are
    /// appended to reserved when a list is given.
    /// </summary>
    private void DrawPatternsOnRoomArea(
        ChunkPattern[] chunkPattern,
        List<RectInt> reserved = null,
        bool shuffle = true,
        bool overstep = false
    )
    {
        foreach (ChunkPattern pattern in chunkPattern)
        {
            // A propability of zero marks a pattern as switched off.
            if (pattern.propability == 0) continue; //ignore disabled patterns

            ChunkPattern p = pattern;
            List<int> chunkTypes = p.ReturnSelectedElements();

            var chunksWithId = chunks.values.Where(x => chunkTypes.Contains((int)x.chunkType));

            foreach (var c in chunksWithId)
            {
                RectInt bounds = c.roomBounds.Expand(pattern.expand);
                List<RectInt> r = patternGenerator.FindAndApplyPatternsOnArea(bounds, pattern,
                    tilemapGroup, reserved, shuffle, overstep);
                if (reserved != null)
                {
                    reserved.AddRange(r);
                }
            }
        }
    }

    /// <summary>
    /// Same as the room pass, but it uses each chunk's full bounds instead of its room.
    /// </summary>
    private void DrawPatternsOnChunkArea(
        ChunkPattern[] chunkPattern,
        List<RectInt> reserved = null,
        bool shuffle = true,
        bool overstep = false
    )
    {
        foreach (ChunkPattern pattern in chunkPattern)
        {
            if (pattern.propability == 0) continue; //ignore disabled patterns

            List<int> chunkTypes = pattern.ReturnSelectedElements();

            var chunksWithId = chunks.values.Where(x => chunkTypes.Contains((int)x.chunkType));

            foreach (var c in chunksWithId)
            {
                RectInt bounds = c.chunkBounds.Expand(pattern.expand);
                List<RectInt> r = patternGenerator.FindAndApplyPatternsOnArea(bounds, pattern,
                    tilemapGroup, reserved, shuffle, overstep);
                if (reserved != null)
                {
                    reserved.AddRange(r);
                }
            }
        }
    }

    /// <summary>
    /// Applies each enabled pattern around every connection's bounds. It does not filter by chunk
    /// type, and it collects no placed rects.
    /// </summary>
    private void DrawPatternsOnConnectionArea(
        ChunkPattern[] chunkPattern,
        List<RectInt> reserved = null,
        bool shuffle = true,
        bool overstep = false
    )
    {
        foreach (ChunkPattern pattern in chunkPattern)
        {
            if (pattern.propability == 0) continue; //ignore disabled patterns

            foreach (var c in connections)
            {
                RectInt bounds = c.connectionBounds.Expand(pattern.expand);
                patternGenerator.FindAndApplyPatternsOnArea(bounds, pattern, tilemapGroup, reserved,
                    shuffle,
                    overstep);
            }
        }
    }


    /// <summary>
    /// Works like the chunk pass, but the placed rects are stored on each chunk's environment list,
    /// not on reserved; DrawWires later picks wire start points from them.
    /// </summary>
    private void DrawEnvironment(
        ChunkPattern[] chunkPattern,
        List<RectInt> reserved = null,
        bool shuffle = true,
        bool overstep = false
    )
    {
        foreach (ChunkPattern pattern in chunkPattern)
        {
            if (pattern.propability == 0) continue; //ignore disabled patterns

            List<int> chunkTypes = pattern.ReturnSelectedElements();

            var chunksWithId = chunks.values.Where(x => chunkTypes.Contains((int)x.chunkType));
            foreach (var c in chunksWithId)
            {
                RectInt bounds = c.chunkBounds.Expand(pattern.expand);
                List<RectInt> r = patternGenerator.FindAndApplyPatternsOnArea(bounds, pattern,
                    tilemapGroup, reserved, shuffle, overstep);
                c.environment.AddRange(r);
            }
        }
    }

    private void DrawPatternsOnMapArea(ChunkPattern[] chunkPattern, List<RectInt> reserved = null,
        bool shuffle = true, bool overstep = false)
    {
        foreach (ChunkPattern pattern in chunkPattern)
        {
            if (pattern.propability == 0) continue; //ignore disabled patterns

            // The bounds are recomputed for every pattern, so tiles added by an earlier pattern
            // widen the area for the next one.
            RectInt bounds = CalculateMapBounds();
            bounds = bounds.Expand(pattern.expand);
            patternGenerator.FindAndApplyPatternsOnArea(bounds, pattern, tilemapGroup, reserved,
                shuffle, overstep);
        }
    }


    /// <summary>
    /// The extremes start at zero, so the result always includes the origin. Tilemaps spanning x
    /// from -5 to 20 give minX -5 and width 25.
    /// </summary>
    private RectInt CalculateMapBounds()
    {
        int minX = 0, minY = 0, maxX = 0, maxY = 0;
        tilemapGroup.IterateTilemapWithAction(tilemap =>
        {
            if (minX > tilemap.MinGridX) minX = tilemap.MinGridX;
            if (minY > tilemap.MinGridY) minY = tilemap.MinGridY;
            if (maxX < tilemap.MaxGridX) maxX = tilemap.MaxGridX;
            if (maxY < tilemap.MaxGridY) maxY = tilemap.MaxGridY;
        });
        return new RectInt(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// First links each connection's two wire points fully. Then, for every chunk, it runs a wire
    /// from one random point in each environment rect toward the chunk's wire point; that wire
    /// stops once it touches existing wire.
    /// </summary>
    private void DrawWires()
    {
        STETilemap wire = tilemapGroup.FindTilemapByName(wiresLayerName);

        foreach (var c in connections)
        {
            ConnectPointsUsingWires(c.start.wireConnection, c.end.wireConnection, wire, false);
        }

        List<Vector2Int> options = new List<Vector2Int>();
        foreach (var chunk in chunks.values)
        {
            options.Clear();
            options.AddRange(chunk.environment.Select(x => x.RandomPositionsInRect()));
            Vector2Int to = chunk.wireConnection;
            foreach (var s in options)
            {
                ConnectPointsUsingWires(s, to, wire, true);
            }
        }
    }

    /// <summary>
    /// points must not be empty, because points[0] is read first. For point (0,0) and points (3,4)
    /// and (1,1), the result is (1,1), at distance 1.41 against 5.
    /// </summary>
    private Vector2Int FindNearestPoint(Vector2Int point, List<Vector2Int> points)
    {
        var length = float.MaxValue;
        var result = points[0];
        foreach (var p in points)
        {
            var dist = Vector2Int.Distance(point, p);
            if (dist < length)
            {
                length = dist;
                result = p;
            }
        }

        return result;
    }

    /// <summary>
    /// Walks one tile at a time, finishing one axis before the other. For start (0,0) and end
    /// (2,1), step is (1,1) and x goes first, giving (0,0), (1,0), (2,0), (2,1). For end (2,-1), y
    /// goes first: (0,0), (0,-1), (1,-1), (2,-1).
    /// </summary>
    private void ConnectPointsUsingWires(Vector2Int start, Vector2Int end, STETilemap wires,
        bool stopOnConnection)
    {
        var curr = start;
        Vector2Int last = curr;

        TileData wireData = new TileData { brushId = wiresId };

        // An axis that is already equal still gets -1, but it is only stepped while it differs
        // from the end, so the loop always reaches end.
        Vector2Int step = new Vector2Int(
            end.x > start.x ? 1 : -1,
            end.y > start.y ? 1 : -1);

        bool xFirst = end.x > start.x && end.y > start.y;

        while (curr != end)
        {
            // The check runs before the current tile is drawn. A break leaves curr to be drawn
            // after the loop, which joins the new wire onto the one it touched.
            if (stopOnConnection && CheckConnection(curr, last, wires)) break;

            last = curr;
            wires.SetTileData(curr.x, curr.y, wireData.BuildData());
            if (xFirst)
            {
                if (curr.x != end.x) curr.x += step.x;
                else curr.y += step.y;
            }
            else
            {
                if (curr.y != end.y) curr.y += step.y;
                else curr.x += step.x;
            }
        }

        wires.SetTileData(curr.x, curr.y, wireData.BuildData());
    }

    /// <summary>
    /// Returns true if any of the four neighbours of cur holds a wire tile, not counting last, the
    /// tile just came from. On the first step last equals cur, so all four neighbours count.
    /// </summary>
    private bool CheckConnection(Vector2Int cur, Vector2Int last, STETilemap wires)
    {
        bool result = false;

        Vector2Int right = new Vector2Int(cur.x + 1, cur.y);
        Vector2Int left = new Vector2Int(cur.x - 1, cur.y);
        Vector2Int down = new Vector2Int(cur.x, cur.y + 1);
        Vector2Int up = new Vector2Int(cur.x, cur.y - 1);

        if (left != last &&
            Tileset.GetBrushIdFromTileData(wires.GetTileData(left)) == wiresId)
        {
            result = true;
        }

        if (right != last &&
            Tileset.GetBrushIdFromTileData(wires.GetTileData(right)) == wiresId)
        {
            result = true;
        }

        if (down != last &&
            Tileset.GetBrushIdFromTileData(wires.GetTileData(down)) == wiresId)
        {
            result = true;
        }

        if (up != last &&
            Tileset.GetBrushIdFromTileData(wires.GetTileData(up)) == wiresId)
        {
            result = true;
        }

        return result;
    }

    private void FillGround()
    {
        // chunks.bounds is in chunk units, and each chunk is scaled to tiles.
        RectInt globalBounds = chunks.bounds;
        int chunkWidth = this.chunkWidth;
        int chunkHeight = this.chunkHeight;

        TileData groundData = new TileData { brushId = groundId };
        STETilemap ground = tilemapGroup.FindTilemapByName(groundLayerName);

        // Both loops include max. A bounds with min 0 and size 2 fills chunks 0, 1 and 2 on each
        // axis.
        for (int i = globalBounds.min.y; i <= globalBounds.max.y; ++i)
        {
            for (int n = globalBounds.min.x; n <= globalBounds.max.x; ++n)
            {
                // Each chunk is padded by two tiles on every side. For chunkWidth 10 and chunk
                // column 1, x runs from 8 for 14 tiles, up to 21.
                FillArea(
                    n * chunkWidth - 2,
                    i * chunkHeight - 2,
                    chunkWidth + 4,
                    chunkHeight + 4,
                    groundData.BuildData(),
                    ground);
            }
        }
    }

    /// <summary>
    /// Writes uint.MaxValue, the tilemap library's empty tile, over each room. The room is offset
    /// by its chunk's position, which carves the room out of the ground.
    /// </summary>
    private void DrawRooms()
    {
        STETilemap ground = tilemapGroup.FindTilemapByName(groundLayerName);

        foreach (var chunk in chunks.values)
        {
            RectInt room = chunk.room;
            Vector2Int tileOffset = chunk.position + room.min;
            FillArea(
                tileOffset.x,
                tileOffset.y,
                room.size.x,
                room.size.y,
                uint.MaxValue,
                ground);
        }
    }

    private void DrawConnections()
    {
        STETilemap ground = tilemapGroup.FindTilemapByName(groundLayerName);

        foreach (var connection in connections)
        {
            RectInt room = connection.boundsRect;
            // A connection's rect is relative to its start chunk's position.
            Vector2Int tileOffset = connection.start.position + room.min;
            FillArea(
                tileOffset.x,
                tileOffset.y,
                room.size.x,
                room.size.y,
                uint.MaxValue,
                ground);
        }
    }

    private void FillArea(int x, int y, int width, int height, uint tileData, STETilemap tilemap)
    {
        for (int i = 0; i < height; ++i)
        {
            for (int n = 0; n < width; ++n)
            {
                tilemap.SetTileData(x + n, y + i, tileData);
            }
        }
    }

    public void FillBackground()
    {
        STETilemap ground = tilemapGroup.FindTilemapByName(groundLayerName);
        STETilemap background = tilemapGroup.FindTilemapByName(backgroundLayerName);

        TileData backgroundData = new TileData { brushId = backgroundId };
        // One TileData is reused to decode each ground cell's brush id.
        TileData groundData = new TileData();


        // MaxGrid is excluded here, so the last row and column are not checked. Any cell whose
        // brush is not groundId, including carved empty cells, gets a background tile.
        for (int i = ground.MinGridY; i < ground.MaxGridY; ++i)
        {
            for (int n = ground.MinGridX; n < ground.MaxGridX; ++n)
            {
                groundData.SetData(ground.GetTileData(n, i));

                if (groundData.brushId != groundId)
                {
                    background.SetTileData(n, i, backgroundData.BuildData());
                }
            }
        }
    }
}
