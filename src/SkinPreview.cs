/*
 * Tints a skin preview by whether the game data holds a record for its skin id, and re-checks on
 * every OnUIUpdated message once Init has registered it with the Messenger. Open marks the preview
 * unlocked in the view only, without adding any saved record, so the next OnUIUpdated can lock it
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class SkinPreview : MonoBehaviour
{
    public SkinViewData skinViewData { get; private set; }
    public bool isEnable { get; private set; }

    private Graphic graphic;
    private Color unlocked = Color.white;
    private Color locked = Color.gray;

    private void Awake()
    {
        graphic = GetComponent<Graphic>();
    }

    public void Init(SkinViewData skinViewData, Color locked, Color unlocked)
    {
        Messenger.RegisterAll(this);

        this.skinViewData = skinViewData;
        this.locked = locked;
        this.unlocked = unlocked;

        // Applies the colour and isEnable at once instead of waiting for the next OnUIUpdated
        // message.
        OnUIUpdated();
    }

    [Messenger.Handler(Events.OnUIUpdated)]
    private void OnUIUpdated()
    {
        // After Init with null, the colour and isEnable stay as they were, so Select stays a no-op
        // unless Open ran.
        if (skinViewData == null)
        {
            return;
        }

        SkinData data = ISSingleton<GameManager>.Instance
            .data.FindSkinDataById(skinViewData.id);

        if (data == null)
        {
            graphic.color = locked;
        }
        else
        {
            graphic.color = unlocked;
        }

        isEnable = data != null;
    }

    public void Unselect()
    {
    }

    /// <summary>
    /// An unlocked skin becomes the saved choice and the player is told; a locked one is left
    /// alone.
    /// </summary>
    public void Select()
    {
        if (!isEnable)
        {
            return;
        }

        GameManager.Data.main.skinId = skinViewData.id;
        ISSingleton<GameManager>.Instance.Save();
        MyAnalytics.CustomEvent(MyAnalytics.MainSkinSelected, new Dictionary<string, object> { { "skinId", skinViewData.id } });
        Messenger.Invoke(Events.OnPlayerSkinSelected);
    }

    public void Open()
    {
        graphic.color = unlocked;
        isEnable = true;
    }
}
