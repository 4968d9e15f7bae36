/*
 * Scales each item in a ScrollRect's content every frame by its distance from the content's
 * anchored position: items nearer than the scroll view's width times DistanceForScale get the
 * curve value at 1 minus their relative distance, and the rest get the curve's first key value.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScaleScrollRect : MonoBehaviour
{
    public AnimationCurve ScaleCurve;

    private RectTransform container;
    public List<Vector2> positions;
    public float DistanceForScale = 1.0f;

    private float _defaultDistance;

    void Start()
    {
        container = GetComponent<ScrollRect>().content;

        RectTransform scrollSize = GetComponent<ScrollRect>().GetComponent<RectTransform>();
        // The width is read once here, so a later resize of the scroll view does not change the
        // scaling range.
        _defaultDistance = scrollSize.rect.width;
    }

    void Update()
    {
        positions = GetPositions(container);
        Vector2 CenterCoordinates = container.anchoredPosition;

        for (var i = 0; i < positions.Count; i++)
        {
            var DistanceToCenter = CenterCoordinates + positions[i];
            // With a width of 400 and DistanceForScale 1, an item 100 away evaluates the curve at
            // 0.75, and one at 0 evaluates it at 1.
            var newScale = ScaleCurve.Evaluate(1 - DistanceToCenter.magnitude / (_defaultDistance * DistanceForScale));
            var keyScale = ScaleCurve.keys[0].value;

            if (DistanceToCenter.magnitude < _defaultDistance * DistanceForScale)
            {
                container.GetChild(i).GetComponent<Transform>().localScale = new Vector3(newScale, newScale, newScale);
            }
            else
            {
                container.GetChild(i).GetComponent<Transform>().localScale = new Vector3(keyScale, keyScale, keyScale);
            }
        }
    }

    public List<Vector2> GetPositions(Transform tform)
    {
        var l = new List<Vector2>();

        // In child order, so positions[i] belongs to GetChild(i), the child Update scales.
        for (var i = 0; i < tform.childCount; i++)
        {
            l.Add(tform.GetChild(i).localPosition);
        }

        return l;
    }
}
