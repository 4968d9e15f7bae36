/*
 * Shows or hides its GameObject according to the skinEffects setting, on start and on each
 * OnSettingsUpdated message.
 */
using UnityEngine;

public class SkinEffects : MonoBehaviour
{
    void Awake()
    {
        Messenger.RegisterAll(this);
    }

    void Start()
    {
        OnSettingsUpdated();
    }

    [Messenger.Handler(Events.OnSettingsUpdated, true)]
    private void OnSettingsUpdated()
    {
        gameObject.SetActive(GameManager.Data.settings.skinEffects);
    }
}
