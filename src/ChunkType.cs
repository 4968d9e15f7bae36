/// <summary>
/// Values are bit positions in a ChunkPattern's mask.
/// </summary>
public enum ChunkType
{
    Entrance,
    Room,
    Exit
}
