/*
 * Turns a carried item into a thrown bomb. When put down it is launched with its own throw
 * velocity, mirrored to the holder's facing, fires its signal and starts two independent timers.
 * After activationDelay its detector is enabled; after detonationDelay the mine is triggered
 * whether or not anything was detected.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(MineBase))]
[RequireComponent(typeof(ExplodingMine))]
public class BombItem : Item
{
    public float activationDelay;
    public float detonationDelay;
    public Vector2 throwVelocity;

    private MineBase mineBase;
    private DetectorBase detectorBase;
    private Signal signal;

    protected override void Awake()
    {
        base.Awake();
        signal = this.GetRequiredComponentInChildren<Signal>();
        mineBase = GetComponent<MineBase>();
        detectorBase = GetComponent<DetectorBase>();
    }

    public override void OnTake(Transform parent)
    {
        base.OnTake(parent);
    }

    public override void OnPut(Vector2 velocity)
    {
        // The velocity passed in is ignored. With throwVelocity (3, 2) and a negative x world
        // scale, the bomb is put down with (-3, 2).
        base.OnPut(new Vector2(throwVelocity.x * Mathf.Sign(transform.lossyScale.x), throwVelocity.y));
        signal.Detection();
        // Both coroutines are started by name, so these strings must match the method names below.
        StartCoroutine("EnableDetector");
        StartCoroutine("Detonate");
    }

    private IEnumerator EnableDetector()
    {
        yield return new WaitForSeconds(activationDelay);
        detectorBase.enabled = true;
    }

    private IEnumerator Detonate()
    {
        yield return new WaitForSeconds(detonationDelay);
        mineBase.ActivateImmidiatly();
    }
}
