/*
 * A pickable physics object. Taking it parents it under a holder, makes its body kinematic and
 * turns off its collider. Putting it down unparents it, restores physics and collision, then sets
 * a throw velocity. Its hand offset and type come from inspector fields.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class Item : MonoBehaviour, IItem
{
    [SerializeField] private Vector2 handsOffset;
    [SerializeField] private ItemType itemType;

    private Collider2D collider2D;
    private Rigidbody2D rigidbody2D;

    protected virtual void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        collider2D = GetComponent<Collider2D>();
    }

    public Vector2 offset
    {
        get { return handsOffset; }
    }

    public ItemType type
    {
        get { return itemType; }
    }

    public virtual void OnTake(Transform parent)
    {
        rigidbody2D.isKinematic = true;
        transform.SetParent(parent);
        // Local scale is reset after reparenting so the item takes on the holder's scale.
        transform.localScale = Vector3.one;
        collider2D.enabled = false;
    }

    public virtual void OnPut(Vector2 velocity)
    {
        transform.SetParent(null);
        rigidbody2D.isKinematic = false;
        collider2D.enabled = true;
        rigidbody2D.velocity = velocity;
    }

    Transform IItem.transform
    {
        get { return transform; }
    }
}
