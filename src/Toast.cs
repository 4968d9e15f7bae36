using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a message in its text for a few seconds; a new message restarts the time.
/// </summary>
public class Toast : SceneSingleton<Toast>
{
    [SerializeField] private Text text;
    [SerializeField] private float showTime = 3f;

    public void Show(string message)
    {
        text.text = message;
        text.gameObject.SetActive(true);
        CancelInvoke(nameof(Hide));
        Invoke(nameof(Hide), showTime);
    }

    private void Hide()
    {
        text.gameObject.SetActive(false);
    }
}
