// Stand-in for the game engine's application services (UnityEngine, UnityEngine.SceneManagement):
// Application, Debug, SystemInfo, Resources and scene loading. Resources.Add and
// SceneManager.AddScene are the stand-in's own: the host registers assets and scene builders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Where saves go; a test may point it at a folder of its own.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            set => dataPath = value;
        }

        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception, Object context) => LogError(exception + " (on " + context + ")");
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Registers an asset under a path, as if it lay in a Resources folder.</summary>
        public static void Add(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>A registered asset, else a text file Resources/path.* beside the program.</summary>
        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var asset)) return asset;
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            var file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static Scene active = new Scene { name = "" };

        public static event UnityAction<Scene> sceneUnloaded = delegate { };

        /// <summary>Registers the code that builds a scene's objects, as the scene file would hold them.</summary>
        public static void AddScene(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => active;

        /// <summary>Within a frame the load happens at its end, as the engine loads on the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (EngineLoop.inFrame)
            {
                EngineLoop.endOfFrame += () => Load(sceneName, build);
                return;
            }
            Load(sceneName, build);
        }

        private static void Load(string sceneName, Action build)
        {
            var old = active;
            EngineLoop.DestroySceneObjects();
            sceneUnloaded(old);
            active = new Scene { name = sceneName };
            EngineLoop.BeginBatch();
            try
            {
                build();
            }
            finally
            {
                EngineLoop.EndBatch();
            }
        }
    }
}

namespace UnityEngine
{
    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message) { }
    }
}
