/*
 * Singleton store of values keyed first by scene name, then by key, so code can leave data for a
 * scene and read it back. Calls that omit the scene use the active scene's name. When a scene
 * unloads, its inner dictionary is emptied but stays in the outer map. Values added for a scene
 * before it loads therefore survive until that scene unloads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Mail : ISSingleton<Mail>
{
    public Dictionary<string, Dictionary<string, object>> packages = new Dictionary<string, Dictionary<string, object>>();

    private void Awake()
    {
        SceneManager.sceneUnloaded += SceneManagerOnSceneUnloaded;
    }

    private void SceneManagerOnSceneUnloaded(Scene scene)
    {
        if (packages.ContainsKey(scene.name))
        {
            // Only the unloaded scene's entries are cleared; other scenes' packages are untouched.
            packages[scene.name].Clear();
        }
    }

    private T InternalGetPackage<T>(string scene, string key, T defaultValue)
    {
        if (packages.ContainsKey(scene) && packages[scene].ContainsKey(key))
        {
            // The cast throws if the stored object is not a T, so callers must read with the type
            // they stored.
            return (T) packages[scene][key];
        }

        return defaultValue;
    }

    private T InternalGetPackage<T>(string key, T defaultValue)
    {
        return InternalGetPackage(SceneManager.GetActiveScene().name, key, defaultValue);
    }

    public static T GetPackage<T>(string scene, string key, T defaultValue)
    {
        return Instance.InternalGetPackage(scene, key, defaultValue);
    }

    public static T GetPackage<T>(string key, T defaultValue)
    {
        return Instance.InternalGetPackage(key, defaultValue);
    }

    private void InternalAddPackage(string scene, string key, object value)
    {
        if (!packages.ContainsKey(scene))
        {
            packages.Add(scene, new Dictionary<string, object>());
        }

        // Indexer assignment overwrites an existing key instead of throwing as Add would.
        packages[scene][key] = value;
    }

    private void InternalAddPackage(string key, object value)
    {
        InternalAddPackage(SceneManager.GetActiveScene().name, key, value);
    }

    public static void AddPackage(string scene, string key, object value)
    {
        Instance.InternalAddPackage(scene, key, value);
    }

    public static void AddPackage(string key, object value)
    {
        Instance.InternalAddPackage(key, value);
    }

    private bool InternalHasPackage(string scene, string key)
    {
        return packages.ContainsKey(scene) && packages[scene].ContainsKey(key);
    }

    private bool InternalHasPackage(string key)
    {
        return InternalHasPackage(SceneManager.GetActiveScene().name, key);
    }

    public static bool HasPackage(string scene, string key)
    {
        return Instance.InternalHasPackage(scene, key);
    }

    public static bool HasPackage(string key)
    {
        return Instance.InternalHasPackage(key);
    }
}
