/*
 * Lets a character pick up and carry one item at a Spine bone. Action either drops the held item
 * or takes the first item collider found within radius, and death also drops it. While an item is
 * held, LateUpdate moves it to the bone each frame. Reset re-checks the renderer and clears the
 * cached bone, and it is also hooked to the renderer's rebuild event so the bone is looked up
 * again after a rebuild.
 */
using Spine;
using UnityEngine;
using Spine.Unity;
using Bone = Spine.Bone;

public class Hands : MonoBehaviour
{
    public SkeletonRenderer skeletonRenderer;
    public Vector2 offset;
    public LayerMask itemMask;
    public float radius = 0.5f;
    [HideInInspector] public bool valid;

    private IItem item;
    public bool hasItem { get; private set; }

    public event System.Action<bool, ItemType> OnHandsChanged = (a, b) => { };

    [SpineBone("", "skeletonRenderer")]
    public string boneName;

    public Bone bone;
    private Transform skeletonTransform;

    private void Awake()
    {
        skeletonRenderer = this.GetRequiredComponentInChildren<SkeletonRenderer>();
        skeletonTransform = skeletonRenderer.transform;
        var health = GetComponent<PlayerHealth>();
        health.OnDie += OnDie;
    }

    void LateUpdate()
    {
        if (item == null) return;
        DoUpdate();
    }

    public void DoUpdate()
    {
        // valid starts false, so the first update with an item runs Reset, and positioning begins
        // on the following frame.
        if (!valid)
        {
            Reset();
            return;
        }

        if (bone == null)
        {
            if (boneName == null || boneName.Length == 0) return; //For SpineGenericTarget
            bone = skeletonRenderer.skeleton.FindBone(boneName);
            if (bone == null)
            {
                Debug.LogError("Bone not found: " + boneName, this);
                return;
            }
        }

        // The bone position plus offset is in skeleton-local space and is then shifted by the
        // item's own offset. With the bone at (1, 2), offset (0.5, 0) and an item offset of (0,
        // -0.2), the local point (1.5, 1.8) is turned into world space.
        item.transform.position = skeletonTransform.TransformPoint(
            new Vector2(bone.WorldX + offset.x, bone.WorldY + offset.y) + item.offset);
        item.transform.rotation = transform.rotation;
    }

    public void Action()
    {
        if (item != null) PutItem();
        else
        {
            Collider2D hit = Physics2D.OverlapCircle(transform.position, radius, itemMask);
            if (hit != null) TakeItem(hit);
        }
    }

    private void TakeItem(Collider2D hit)
	{
        item = hit.GetComponent<IItem>();
        // A collider without an IItem leaves item null, so nothing is held and no event fires.
        if (item == null) return;

	    item.OnTake(skeletonTransform.transform);
        hasItem = true;
        OnHandsChanged(true, item.type);
    }

    private void PutItem()
    {
        if (item == null) return;

        item.OnPut(GetComponent<Rigidbody2D>().velocity);
        hasItem = false;
        OnHandsChanged(false, item.type);

        // The field is cleared only after the event, so handlers still receive the dropped item's
        // type.
        item = null;
    }

    public void OnDie()
    {
        PutItem();
    }

    public void HandleResetRenderer(SkeletonRenderer skeletonRenderer)
    {
        Reset();
    }

    public void Reset()
    {
        bone = null;
        valid = skeletonRenderer != null && skeletonRenderer.valid;
        if (!valid) return;
        skeletonTransform = skeletonRenderer.transform;
        // Removing the handler before adding it keeps a single subscription however often Reset
        // runs.
        skeletonRenderer.OnRebuild -= HandleResetRenderer;
        skeletonRenderer.OnRebuild += HandleResetRenderer;
    }
}
