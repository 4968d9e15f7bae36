/*
 * Creates one LevelItem under content for each level in GameManager's list, numbering them from 1
 * in list order.
 */
using UnityEngine;

public class LevelsFiller : MonoBehaviour
{
    [SerializeField] private LevelItem levelItemPfb = default;
    [SerializeField] private Transform content = default;

    private void Awake()
    {
        var i = 1;
        foreach (var levelViewData in ISSingleton<GameManager>.Instance.levels)
        {
            LevelItem level = Instantiate(levelItemPfb, content, false);
            level.Init(levelViewData, i++);
        }
    }
}
