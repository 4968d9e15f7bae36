using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts in an empty scene of its own, with nothing kept from earlier tests and saves
/// going to a fresh folder.
/// </summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
        }
        foreach (var axis in new[] { "Horizontal", "Vertical" }) CnControls.CnInputManager.SetAxis(axis, 0);
        foreach (var button in new[] { "Jump", "Hands" }) CnControls.CnInputManager.SetButton(button, false);
        Time.timeScale = 1;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        SceneManager.AddScene("Test", () => { });
        SceneManager.LoadScene("Test");
    }
}
