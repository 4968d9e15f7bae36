using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays out a level as a walk over chunk cells: the entrance first, rooms, the exit last, and a
/// connection from each chunk to the next.
/// </summary>
public class Generator : MonoBehaviour
{
    private const int roomMargin = 2;

    private static readonly Vector2Int[] directions =
    {
        new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(-1, 0), new Vector2Int(0, -1)
    };

    public int chunkWidth = 16;
    public int chunkHeight = 12;
    public GeneratorPresets presets;

    protected ChunkMap chunks = new ChunkMap();
    protected List<Connection> connections = new List<Connection>();

    /// <summary>
    /// A walk that would be left with no free neighbour starts again, so it always reaches the
    /// presets' chunk count.
    /// </summary>
    public void Generate()
    {
        int count = presets.chunkCount;
        List<Vector2Int> cells;
        do
        {
            cells = Walk(count);
        } while (cells.Count < count);

        chunks.Clear();
        connections.Clear();

        Chunk previous = null;
        for (int i = 0; i < cells.Count; i++)
        {
            ChunkType type = i == 0 ? ChunkType.Entrance : i == cells.Count - 1 ? ChunkType.Exit : ChunkType.Room;
            Chunk chunk = CreateChunk(cells[i], type);
            chunks.Add(cells[i], chunk);

            if (previous != null)
            {
                connections.Add(CreateConnection(previous, chunk));
            }

            previous = chunk;
        }
    }

    private static List<Vector2Int> Walk(int count)
    {
        var cells = new List<Vector2Int> { Vector2Int.zero };
        while (cells.Count < count)
        {
            Vector2Int last = cells[cells.Count - 1];
            var free = directions.Select(d => last + d).Where(c => !cells.Contains(c)).ToList();
            if (free.Count == 0) break;

            cells.Add(free[Random.Range(0, free.Count)]);
        }

        return cells;
    }

    /// <summary>
    /// The room takes half to all of the chunk less its margins.
    /// </summary>
    private Chunk CreateChunk(Vector2Int cell, ChunkType type)
    {
        int width = Random.Range(chunkWidth / 2, chunkWidth - roomMargin * 2 + 1);
        int height = Random.Range(chunkHeight / 2, chunkHeight - roomMargin * 2 + 1);
        int x = Random.Range(roomMargin, chunkWidth - roomMargin - width + 1);
        int y = Random.Range(roomMargin, chunkHeight - roomMargin - height + 1);

        var chunk = new Chunk
        {
            chunkType = type,
            position = new Vector2Int(cell.x * chunkWidth, cell.y * chunkHeight),
            room = new RectInt(x, y, width, height),
            chunkBounds = new RectInt(cell.x * chunkWidth, cell.y * chunkHeight, chunkWidth, chunkHeight)
        };
        chunk.wireConnection = chunk.roomBounds.RandomPositionsInRect();
        return chunk;
    }

    /// <summary>
    /// The passage spans from the middle of the start room's floor to the middle of the end
    /// room's floor, at least three tiles each way, so it opens into both rooms.
    /// </summary>
    private static Connection CreateConnection(Chunk start, Chunk end)
    {
        RectInt a = start.roomBounds;
        RectInt b = end.roomBounds;
        var from = new Vector2Int(a.x + a.width / 2, a.y);
        var to = new Vector2Int(b.x + b.width / 2, b.y);

        int xMin = Mathf.Min(from.x, to.x);
        int yMin = Mathf.Min(from.y, to.y);
        int width = Mathf.Max(Mathf.Abs(from.x - to.x) + 1, 3);
        int height = Mathf.Max(Mathf.Abs(from.y - to.y) + 1, 3);

        return new Connection
        {
            start = start,
            end = end,
            boundsRect = new RectInt(xMin - start.position.x, yMin - start.position.y, width, height)
        };
    }
}
