/*
 * Two-state button that swaps its Image colour and child Text between on and off values; a click
 * flips the state and raises StateChanged with the new value, while SetState changes it without
 * raising the event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Button))]
public class Toggle : MonoBehaviour
{
    public string onText;
    public string offText;

    public Color onColor;
    public Color offColor;

    public bool isToggled;

    public ToggleEvent StateChanged;

    private Image image;
    private Text title;
    private Button button;

    private void Awake()
    {
        button = this.GetRequiredComponent<Button>();
        UpdateState();
    }

    private void Start()
    {
        button.onClick.AddListener(ToggleClicked);
    }

    private void UpdateState()
    {
        // Image and Text are fetched on first use here, so SetState works even if it runs before
        // Awake.
        if (image == null)
        {
            image = this.GetRequiredComponent<Image>();
        }

        if (title == null)
        {
            title = this.GetRequiredComponentInChildren<Text>();
        }

        if (isToggled)
        {
            image.color = onColor;
            title.text = onText;
        }
        else
        {
            image.color = offColor;
            title.text = offText;
        }
    }

    public void ToggleClicked()
    {
        isToggled = !isToggled;
        UpdateState();
        // Listeners see the new state only after the colour and text are updated.
        StateChanged.Invoke(isToggled);
    }

    public void SetState(bool state)
    {
        isToggled = state;
        UpdateState();
    }
}

[System.Serializable]
public class ToggleEvent : UnityEvent<bool> { }
