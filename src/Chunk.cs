using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the level layout: a chunk of tiles with a room inside it.
/// </summary>
public class Chunk
{
    public ChunkType chunkType;

    /// <summary>
    /// The chunk's first tile: its cell times the chunk size.
    /// </summary>
    public Vector2Int position;

    /// <summary>
    /// The room relative to position, at least two tiles from the chunk's sides.
    /// </summary>
    public RectInt room;

    public RectInt chunkBounds;

    /// <summary>
    /// Rects filled by environment patterns; each gets a wire to wireConnection.
    /// </summary>
    public List<RectInt> environment = new List<RectInt>();

    /// <summary>
    /// A tile in the room where the wires meet.
    /// </summary>
    public Vector2Int wireConnection;

    public RectInt roomBounds
    {
        get { return new RectInt(position + room.position, room.size); }
    }
}
