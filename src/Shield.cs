/*
 * An item whose separate hitbox is on only while held: enabled on take, disabled on put.
 */
using UnityEngine;

public class Shield : Item
{
    public BoxCollider2D hitbox;

    public override void OnTake(Transform parent)
    {
        base.OnTake(parent);
        hitbox.enabled = true;
    }

    public override void OnPut(Vector2 velocity)
    {
        base.OnPut(velocity);
        hitbox.enabled = false;
    }
}
