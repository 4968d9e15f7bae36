using UnityEngine;

/// <summary>
/// A passage from one chunk's room to the next one's.
/// </summary>
public class Connection
{
    public Chunk start;
    public Chunk end;

    /// <summary>
    /// The passage relative to start.position.
    /// </summary>
    public RectInt boundsRect;

    public RectInt connectionBounds
    {
        get { return new RectInt(start.position + boundsRect.position, boundsRect.size); }
    }
}
