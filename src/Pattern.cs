using UnityEngine;

/// <summary>
/// A block of tiles to find and to write, row by row from the bottom left. In find, -1 is any
/// tile, 0 an empty cell and n a tile of brush n; in put, -1 leaves the cell, 0 clears it and n
/// writes brush n.
/// </summary>
[System.Serializable]
public class Pattern
{
    public Vector2Int size;
    public int[] find;
    public int[] put;

    /// <summary>
    /// Optional; placed at the pattern's first cell.
    /// </summary>
    public GameObject prefab;
}
