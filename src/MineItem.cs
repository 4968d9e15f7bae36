/*
 * An item that, on take, swaps its sprite, deactivates its mine behaviour and gives its detector
 * the configured target layers after the base take logic. Putting it down runs only the base
 * behaviour, so sprite and mine state stay changed.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(MineBase))]
[RequireComponent(typeof(DetectorBase))]
public class MineItem : Item
{
    [SerializeField] private Sprite mineAfter;
    [SerializeField] private LayerMask targetMask;

    private SpriteRenderer renderer;
    private MineBase mineBase;
    private DetectorBase detectorBase;

    protected override void Awake()
    {
        base.Awake();
        renderer = GetComponent<SpriteRenderer>();
        mineBase = GetComponent<MineBase>();
        detectorBase = GetComponent<DetectorBase>();
    }

    public override void OnTake(Transform parent)
    {
        base.OnTake(parent);
        renderer.sprite = mineAfter;
        mineBase.Deactivate();
        detectorBase.targetMask = targetMask;
    }

    public override void OnPut(Vector2 velocity)
    {
        base.OnPut(velocity);
    }
}
