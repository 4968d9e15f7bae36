/*
 * Instantiates each skin's preview prefab under content and initialises its SkinPreview with the
 * locked and unlocked colours, skipping hidden skins.
 */
using UnityEngine;

public class SkinFiller : MonoBehaviour
{
    [SerializeField] private Transform content = default;
    [SerializeField] private Color unlocked = Color.white;
    [SerializeField] private Color locked = Color.gray;

    private void Awake()
    {
        foreach (var skinViewData in ISSingleton<GameManager>.Instance.skins)
        {
            // A hidden skin is shown only once the saved data has a record for its id.
            if (skinViewData.hidden && GameManager.Data.FindSkinDataById(skinViewData.id) == null)
            {
                continue;
            }

            GameObject skin = Instantiate(skinViewData.preview, content, false);
            var skinPreview = skin.GetComponent<SkinPreview>();

            skinPreview.Init(skinViewData, locked, unlocked);
        }
    }
}
