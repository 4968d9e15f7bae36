using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads a scene, plays an input file and runs the frames, printing the game's events,
/// its toasts, and each second the scene and the player.
/// Usage: dotnet run --project example -- &lt;scene&gt; [seconds] [input-file]
/// Input lines: "&lt;seconds&gt; &lt;Horizontal|Vertical&gt; &lt;-1..1&gt;", "&lt;seconds&gt; &lt;Jump|Hands&gt; &lt;1|0&gt;",
/// "&lt;seconds&gt; click &lt;object name&gt; [n]".
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: <scene> [seconds] [input-file]");
            return 2;
        }
        string scene = args[0];
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10;
        var input = args.Length > 2 ? ReadInput(args[2]) : new List<(float time, string[] words)>();

        Messenger.debug = true;
        Scenes.Register();
        SceneManager.LoadScene(scene);

        string toast = null;
        int frames = (int)Math.Round(seconds * 60);
        for (int frame = 0; frame < frames; frame++)
        {
            float now = frame / 60f;
            while (input.Count > 0 && input[0].time <= now + 1e-4f)
            {
                Apply(input[0].words);
                input.RemoveAt(0);
            }

            EngineLoop.Step(1f / 60);

            var text = UnityEngine.Object.FindObjectOfType<Toast>()?.GetComponentInChildren<Text>();
            if (text != null && text.text != toast)
            {
                toast = text.text;
                Console.WriteLine($"Toast: {toast}");
            }
            if ((frame + 1) % 60 == 0) Report(frame + 1);
        }

        if (Mail.HasPackage("PostLevel", "Coins"))
        {
            Console.WriteLine("PostLevel: " + string.Join(", ",
                Mail.Instance.packages["PostLevel"].Select(p => p.Key + "=" + p.Value)));
        }
        Console.WriteLine("Saved in: " + Application.persistentDataPath);
        return 0;
    }

    private static List<(float time, string[] words)> ReadInput(string path)
    {
        return File.ReadAllLines(path)
            .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            .Where(words => words.Length >= 3 && !words[0].StartsWith("#"))
            .Select(words => (float.Parse(words[0], CultureInfo.InvariantCulture), words.Skip(1).ToArray()))
            .OrderBy(entry => entry.Item1)
            .ToList();
    }

    private static void Apply(string[] words)
    {
        if (words[0] == "click")
        {
            Click(string.Join(" ", words.Skip(1).Where(w => !int.TryParse(w, out _))),
                words.Length > 2 && int.TryParse(words[^1], out int n) ? n : 1);
            return;
        }
        float value = float.Parse(words[1], CultureInfo.InvariantCulture);
        if (words[0] == "Horizontal" || words[0] == "Vertical") CnInputManager.SetAxis(words[0], value);
        else CnInputManager.SetButton(words[0], value != 0);
    }

    /// <summary>Presses the button of the n-th active object of that name, as a pointer would.</summary>
    private static void Click(string name, int n)
    {
        var button = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name == name).Skip(n - 1).FirstOrDefault();
        if (button == null)
        {
            Console.WriteLine($"Click: no active '{name}' #{n}");
            return;
        }
        Console.WriteLine($"Click: {name} #{n}");
        button.OnPointerClick(new PointerEventData());
    }

    private static void Report(int frame)
    {
        var player = UnityEngine.Object.FindObjectOfType<Player>();
        string where = player == null ? "no player" : $"{player.name} at {player.transform.position} {player.state}";
        Console.WriteLine($"[{frame / 60}s] scene {SceneManager.GetActiveScene().name}, {where}");
    }
}
