/*
 * Rotates the object about z by -359 degrees every 5 seconds, forever, unaffected by time scale.
 */
using DG.Tweening;
using UnityEngine;

public class Rotator : MonoBehaviour
{
    private void Start()
    {
        transform.DOBlendableLocalRotateBy(new Vector3(0, 0, -359), 5, RotateMode.LocalAxisAdd)
            .SetLoops(-1).SetEase(Ease.Linear)
            .SetUpdate(true);
    }
}
