/*
 * Abstract spawn description holding a probability from 0 to 1, a distance, a pattern and its
 * layer name; subclasses supply the spawn check and the spawning.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public abstract class EnemyInfo : MonoBehaviour
{
    [Range(0, 1)] public float probability;
    public float distance;
    public string patternLayerName;
    public Pattern pattern;

    public abstract bool CanBeSpawned(int x, int y, TilemapGroup tilemapGroup);
    public abstract void Spawn(Vector2 worldPosition);
}
