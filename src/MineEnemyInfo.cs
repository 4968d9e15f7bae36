/*
 * Describes an enemy that can be placed anywhere and spawns a copy of its own GameObject near the
 * given position.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

public class MineEnemyInfo : EnemyInfo
{
    public override bool CanBeSpawned(int x, int y, TilemapGroup tilemapGroup)
    {
        return true;
    }

    public override void Spawn(Vector2 worldPosition)
    {
        GameObject sliderCopy = Instantiate(gameObject) as GameObject;
        // The copy sits half the pattern size plus one unit up from worldPosition, so a size of
        // (2, 2) gives an offset of (1, 2).
        sliderCopy.transform.position = worldPosition + (Vector2)pattern.size / 2 + Vector2.up;
    }
}
