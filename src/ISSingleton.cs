/*
 * Gives lazy global access to one T. On first use it looks for an existing T in the scene; if none
 * exists it instantiates a Resources prefab named after the type, or else a new empty GameObject
 * with T added. It renames the object and keeps it across scene loads. The result is cached in a
 * static field shared by every caller of Instance.
 */
using UnityEngine;

public abstract class ISSingleton<T> : MonoBehaviour where T : MonoBehaviour

    {
    protected ISSingleton()
    {
    }

    public static T Instance
    {
        get
        {
            // Unity's overloaded equality treats a destroyed object as null, so a destroyed
            // instance is searched for again.
            if (_instance == null)
            {
                _instance = (T) FindObjectOfType(typeof(T));
                // With duplicates, the instance that FindObjectOfType returned is kept and
                // returned at once, without renaming or DontDestroyOnLoad.
                if (FindObjectsOfType(typeof(T)).Length > 1)
                {
                    Debug.LogError("[Singleton] Something went really wrong " +
                                   " - there should never be more than 1 singleton!" +
                                   " Reopening the scene might fix it.");
                    return _instance;
                }

                if (_instance == null)
                {
                    GameObject prefab = null;
                    GameObject o = null;

                    // The resource path is the type's full name, including any namespace.
                    prefab = Resources.Load(typeof(T).ToString()) as GameObject;

                    if (prefab != null)
                    {
                        o = Instantiate(prefab);
                        _instance = o.GetComponent<T>();
                    }
                    else
                    {
                        o = new GameObject();
                        _instance = o.AddComponent<T>();
                    }

                    o.name = "[IS: " + typeof(T) + "]";

                    DontDestroyOnLoad(o);
                }
                else
                {
                    Debug.Log("[Singleton] Using instance already created: " +
                              _instance.gameObject.name);
                }
            }

            return _instance;
        }
    }

    private static T _instance;
}
