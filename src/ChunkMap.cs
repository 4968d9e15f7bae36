using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chunks of a layout by their cell, in the order they were added.
/// </summary>
public class ChunkMap
{
    private readonly Dictionary<Vector2Int, Chunk> chunks = new Dictionary<Vector2Int, Chunk>();
    private readonly List<Chunk> ordered = new List<Chunk>();

    public IEnumerable<Chunk> values
    {
        get { return ordered; }
    }

    /// <summary>
    /// In chunk cells; max is the largest cell used, not one past it.
    /// </summary>
    public RectInt bounds
    {
        get
        {
            if (ordered.Count == 0) return new RectInt();

            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            foreach (var cell in chunks.Keys)
            {
                minX = Mathf.Min(minX, cell.x);
                minY = Mathf.Min(minY, cell.y);
                maxX = Mathf.Max(maxX, cell.x);
                maxY = Mathf.Max(maxY, cell.y);
            }

            return new RectInt(minX, minY, maxX - minX, maxY - minY);
        }
    }

    public void Add(Vector2Int cell, Chunk chunk)
    {
        chunks.Add(cell, chunk);
        ordered.Add(chunk);
    }

    public void Clear()
    {
        chunks.Clear();
        ordered.Clear();
    }
}
