/*
 * Lists every candidate bottom-left cell of the area, shuffles them if asked, and tries each in
 * turn against the reserved and already filled rects, the find codes and the pattern's chance.
 * Enemy prefabs add their own spawn check, chance and spacing before any tile is written. Placed
 * objects and enemy positions outlive each call and are emptied only by Clear.
 */
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

/// <summary>
/// Finds the places in an area where a pattern's tiles match and applies the pattern there with
/// its chance: writes its tiles and places its prefab, or lets the prefab's enemy spawn itself.
/// </summary>
public class PatternGenerator : MonoBehaviour
{
    private readonly List<GameObject> placed = new List<GameObject>();
    /// <summary>
    /// A new enemy keeps its distance from every enemy spawned since the last Clear, in any area.
    /// </summary>
    private readonly List<Vector2> enemyPositions = new List<Vector2>();

    /// <summary>
    /// Returns the rects it filled. A place must not overlap a reserved rect or one filled here;
    /// with overstep the pattern may reach past the area's right and top edge.
    /// </summary>
    public List<RectInt> FindAndApplyPatternsOnArea(RectInt area, ChunkPattern chunkPattern, TilemapGroup tilemapGroup,
        List<RectInt> reserved, bool shuffle, bool overstep)
    {
        Pattern pattern = chunkPattern.pattern;
        STETilemap layer = tilemapGroup.FindTilemapByName(chunkPattern.layerName);
        EnemyInfo enemy = pattern.prefab != null ? pattern.prefab.GetComponent<EnemyInfo>() : null;
        var filled = new List<RectInt>();

        var places = new List<Vector2Int>();
        // Without overstep the whole pattern fits: an area with xMin 0 and xMax 10 and a pattern 3
        // wide gives origins 0 to 7; with overstep the last origin is 9, covering cells 9 to 11.
        int lastX = overstep ? area.xMax - 1 : area.xMax - pattern.size.x;
        int lastY = overstep ? area.yMax - 1 : area.yMax - pattern.size.y;
        for (int y = area.yMin; y <= lastY; y++)
        {
            for (int x = area.xMin; x <= lastX; x++)
            {
                places.Add(new Vector2Int(x, y));
            }
        }

        if (shuffle)
        {
            // Fisher–Yates shuffle; unshuffled, places go row by row from the bottom left, so
            // lower left places win where matches would overlap.
            for (int i = places.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                var swap = places[i];
                places[i] = places[j];
                places[j] = swap;
            }
        }

        foreach (var place in places)
        {
            var rect = new RectInt(place, pattern.size);
            // Checking filled keeps the patterns applied in this call from overlapping one
            // another.
            if ((reserved != null && reserved.Any(r => r.Overlaps(rect))) || filled.Any(r => r.Overlaps(rect))) continue;
            if (!Matches(layer, pattern, place) || !Chance(chunkPattern.propability)) continue;

            Vector2 worldPosition = layer.transform.TransformPoint(new Vector3(place.x, place.y));
            if (enemy != null)
            {
                // An enemy place rolls two chances, the pattern's and the enemy's, so 0.5 and 0.5
                // give 0.25; a place failing this or the spacing check writes no tiles and stays
                // unfilled.
                if (!enemy.CanBeSpawned(place.x, place.y, tilemapGroup) || !Chance(enemy.probability)) continue;
                if (enemyPositions.Any(p => Vector2.Distance(p, worldPosition) < enemy.distance)) continue;

                Put(layer, pattern, place);
                enemy.Spawn(worldPosition);
                enemyPositions.Add(worldPosition);
            }
            else
            {
                Put(layer, pattern, place);
                if (pattern.prefab != null)
                {
                    placed.Add(Instantiate(pattern.prefab, worldPosition, Quaternion.identity));
                }
            }

            filled.Add(rect);
        }

        return filled;
    }

    /// <summary>
    /// Removes what the last generation placed from prefabs and forgets its enemies.
    /// </summary>
    public void Clear()
    {
        foreach (var o in placed)
        {
            if (o != null) Destroy(o);
        }

        placed.Clear();
        enemyPositions.Clear();
    }

    private static bool Chance(float probability)
    {
        // A probability of 1 or more always passes, since Random.value can return 1; 0 never
        // passes.
        return probability >= 1 || Random.value < probability;
    }

    private static bool Matches(STETilemap layer, Pattern pattern, Vector2Int place)
    {
        for (int i = 0; i < pattern.size.x * pattern.size.y; i++)
        {
            int code = pattern.find != null && i < pattern.find.Length ? pattern.find[i] : -1;
            if (code == -1) continue;

            // Cell i is column i mod width and row i div width: with width 3, i 5 is x + 2, y + 1.
            uint tile = layer.GetTileData(place.x + i % pattern.size.x, place.y + i / pattern.size.x);
            bool fits = code == 0 ? tile == uint.MaxValue : tile != uint.MaxValue && Tileset.GetBrushIdFromTileData(tile) == code;
            if (!fits) return false;
        }

        return true;
    }

    private static void Put(STETilemap layer, Pattern pattern, Vector2Int place)
    {
        for (int i = 0; i < pattern.size.x * pattern.size.y; i++)
        {
            int code = pattern.put != null && i < pattern.put.Length ? pattern.put[i] : -1;
            if (code == -1) continue;

            // An empty cell is uint.MaxValue; a written tile carries only the brush id, with tile
            // id 0.
            uint tile = code == 0 ? uint.MaxValue : new TileData { brushId = code }.BuildData();
            layer.SetTileData(place.x + i % pattern.size.x, place.y + i / pattern.size.x, tile);
        }
    }
}
