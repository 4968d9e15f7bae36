using UnityEngine;

[CreateAssetMenu(menuName = "Presets/Generator")]
public class GeneratorPresets : ScriptableObject
{
    /// <summary>
    /// Chunks in a level, by complexity from 0.
    /// </summary>
    public int[] chunkCounts = { 3, 4, 5, 6, 8 };

    public int chunkCount { get; private set; }

    /// <summary>
    /// A complexity outside the table takes its nearest end.
    /// </summary>
    public void Init(int complexity)
    {
        chunkCount = chunkCounts[Mathf.Clamp(complexity, 0, chunkCounts.Length - 1)];
    }
}
