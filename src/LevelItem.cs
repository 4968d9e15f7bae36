/*
 * Sets up one level button: Init marks it unlocked only when the game data holds a record for its
 * level id, showing the number or a lock, and a click on an unlocked item stores the id and loads
 * the loader scene with the level's scene name posted for it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
    [SerializeField] private Text indexText = default;
    [SerializeField] private Image locker = default;

    public bool isEnable { get; private set; }
    public LevelViewData levelViewData;

    private int index;

    public void Init(LevelViewData levelViewData, int index)
    {
        // A null entry leaves the item as it was, so isEnable stays false and clicks do nothing.
        if (levelViewData == null)
        {
            return;
        }

        this.levelViewData = levelViewData;
        this.index = index;

        LevelData data = ISSingleton<GameManager>.Instance
            .data.FindLevelDataById(levelViewData.id);

        if (data != null)
        {
            locker.gameObject.SetActive(false);
            indexText.gameObject.SetActive(true);

            indexText.text = index.ToString();
        }
        else
        {
            locker.gameObject.SetActive(true);
            indexText.gameObject.SetActive(false);
        }

        isEnable = data != null;
    }

    public void OnLevelItemClicked()
    {
        if (isEnable)
        {
            ISSingleton<GameManager>.Instance.currentLevelId = levelViewData.id;

            Mail.AddPackage("SceneLoader", "LoadingScene", levelViewData.scene);
            SceneManager.LoadScene("SceneLoader");
        }
    }
}
