/*
 * Each pointer enter moves the button to a random point within 3 world units of where it stood at
 * Awake; ResetPosition restores the anchored position saved then.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EntranceEasyButton : MonoBehaviour, IPointerEnterHandler
{
    private Vector3 position;
    private Vector2 anchoredPosition;

    private void Awake()
    {
        position = transform.position;
        anchoredPosition = ((RectTransform)transform).anchoredPosition;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.position = position + (Vector3)Random.insideUnitCircle * 3;
    }

    public void ResetPosition()
    {
        ((RectTransform)transform).anchoredPosition = anchoredPosition;
    }
}
