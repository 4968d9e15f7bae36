// Stand-in for the Super Tilemap Editor plug-in (CreativeSpore.SuperTilemapEditor): tilemaps of
// packed tile data on a one-unit grid, grouped under a TilemapGroup. A tilemap marked solid (the
// stand-in's own setting) gets box colliders over its runs of tiles when its mesh is updated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>A tile packed as brush id (bits 16 to 27) and tile id (bits 0 to 15); uint.MaxValue is empty.</summary>
    public struct TileData
    {
        public int brushId;
        public int tileId;

        public uint BuildData() => (uint)((brushId & 0xFFF) << 16 | (tileId & 0xFFFF));

        public void SetData(uint tileData)
        {
            brushId = Tileset.GetBrushIdFromTileData(tileData);
            tileId = tileData == uint.MaxValue ? 0xFFFF : (int)(tileData & 0xFFFF);
        }
    }

    public static class Tileset
    {
        /// <summary>The brush of a tile; 0 for an empty cell.</summary>
        public static int GetBrushIdFromTileData(uint tileData) =>
            tileData == uint.MaxValue ? 0 : (int)((tileData >> 16) & 0xFFF);
    }

    public class STETilemap : MonoBehaviour
    {
        /// <summary>Stand-in setting: build box colliders over the tiles.</summary>
        public bool solid;

        private readonly Dictionary<Vector2Int, uint> tiles = new Dictionary<Vector2Int, uint>();
        private GameObject colliders;

        public int MinGridX => tiles.Count == 0 ? 0 : tiles.Keys.Min(c => c.x);
        public int MinGridY => tiles.Count == 0 ? 0 : tiles.Keys.Min(c => c.y);
        public int MaxGridX => tiles.Count == 0 ? 0 : tiles.Keys.Max(c => c.x);
        public int MaxGridY => tiles.Count == 0 ? 0 : tiles.Keys.Max(c => c.y);

        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            var cell = new Vector2Int(gridX, gridY);
            if (tileData == uint.MaxValue) tiles.Remove(cell);
            else tiles[cell] = tileData;
        }

        public uint GetTileData(int gridX, int gridY) => GetTileData(new Vector2Int(gridX, gridY));

        public uint GetTileData(Vector2Int cell) => tiles.TryGetValue(cell, out var data) ? data : uint.MaxValue;

        public void ClearMap() => tiles.Clear();

        /// <summary>Rebuilds the colliders of a solid tilemap: one box per horizontal run of tiles.</summary>
        public void UpdateMeshImmediate()
        {
            if (colliders != null) DestroyImmediate(colliders);
            colliders = null;
            if (!solid) return;
            colliders = new GameObject(name + " Colliders") { layer = gameObject.layer };
            colliders.transform.SetParent(transform, false);
            foreach (var row in tiles.Keys.GroupBy(c => c.y))
            {
                var xs = row.Select(c => c.x).OrderBy(x => x).ToList();
                for (int i = 0; i < xs.Count;)
                {
                    int j = i;
                    while (j + 1 < xs.Count && xs[j + 1] == xs[j] + 1) j++;
                    var box = colliders.AddComponent<BoxCollider2D>();
                    box.size = new Vector2(j - i + 1, 1);
                    box.offset = new Vector2(xs[i] + (j - i + 1) / 2f, row.Key + 0.5f);
                    i = j + 1;
                }
            }
        }
    }

    public class TilemapGroup : MonoBehaviour
    {
        private IEnumerable<STETilemap> Tilemaps =>
            transform.Cast<Transform>().Select(c => c.GetComponent<STETilemap>()).Where(t => t != null);

        public void IterateTilemapWithAction(Action<STETilemap> action)
        {
            foreach (var tilemap in Tilemaps.ToArray()) action(tilemap);
        }

        public STETilemap FindTilemapByName(string name) => Tilemaps.FirstOrDefault(t => t.name == name);
    }
}
