using UnityEngine;

/// <summary>
/// The one instance in the loaded scene, found on first use; it goes with its scene.
/// </summary>
public abstract class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T sceneInstance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }

            return instance;
        }
    }
}
