using UnityEngine;

/// <summary>
/// Anything the hands can take: held at the hand bone plus its offset, put down with a velocity.
/// </summary>
public interface IItem
{
    Vector2 offset { get; }

    ItemType type { get; }

    Transform transform { get; }

    void OnTake(Transform parent);

    void OnPut(Vector2 velocity);
}
