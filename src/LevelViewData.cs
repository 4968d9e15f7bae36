/*
 * Level entry whose scene name is built from its id, e.g. id 3 gives "L3".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class LevelViewData
{
    public int id;

    public string scene
    {
        get { return $"L{id}"; }
    }
}
