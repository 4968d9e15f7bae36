using UnityEngine;

public static class RectIntExtensions
{
    /// <summary>
    /// Grown by size tiles on every side; a negative size shrinks it.
    /// </summary>
    public static RectInt Expand(this RectInt rect, int size)
    {
        return new RectInt(rect.x - size, rect.y - size, rect.width + size * 2, rect.height + size * 2);
    }

    /// <summary>
    /// One random cell inside the rect.
    /// </summary>
    public static Vector2Int RandomPositionsInRect(this RectInt rect)
    {
        return new Vector2Int(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
    }
}
