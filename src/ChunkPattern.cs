using System.Collections.Generic;

/// <summary>
/// A pattern with where and how often it is applied.
/// </summary>
[System.Serializable]
public class ChunkPattern
{
    /// <summary>
    /// Bit i selects the chunk type of value i.
    /// </summary>
    [EnumFlags] public ChunkType chunkTypes;

    /// <summary>
    /// Chance from 0 to 1 for each place that fits; 0 turns the pattern off.
    /// </summary>
    public float propability = 1;

    /// <summary>
    /// Tiles added around the area the pattern is looked for in.
    /// </summary>
    public int expand;

    public string layerName;
    public Pattern pattern;

    public List<int> ReturnSelectedElements()
    {
        var selected = new List<int>();
        foreach (int value in System.Enum.GetValues(typeof(ChunkType)))
        {
            if (((int)chunkTypes & (1 << value)) != 0)
            {
                selected.Add(value);
            }
        }

        return selected;
    }
}
