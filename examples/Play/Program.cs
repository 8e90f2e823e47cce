// The start: does Unity's part and no more. Boots the game with its stand-ins, loads the scene named
// on the command line and reads one command a line from standard input (see README.md).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Boot(args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "playdata"));
        Console.WriteLine("game server stand-in at " + UrlController.instance.serverUrl);
        Engine.LoadNow(args.Length > 0 ? args[0] : "1");
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            Console.WriteLine(Run(words));
        }
        // Unity writes the prefs to disk when the application quits.
        PlayerPrefs.Save();
        Scenes.server.Stop();
    }

    /// <summary>One command; gives what it shows.</summary>
    public static string Run(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "frames":
                for (int i = int.Parse(arg); i > 0 && !Application.quitRequested; i--) Frame();
                return $"t={Time.time:0.00}";
            case "down": Input.PressMouse(); Frame(); return "down";
            case "up": Input.ReleaseMouse(); Frame(); return "up";
            case "move": Input.mousePosition = new Vector3(float.Parse(arg), float.Parse(words[2])); Frame(); return "mouse " + Input.mousePosition;
            case "key":
                var key = Enum.Parse<KeyCode>(arg, true);
                Input.PressKey(key); Frame(); Input.ReleaseKey(key); Frame();
                return "key " + key;
            case "hold": Input.PressKey(Enum.Parse<KeyCode>(arg, true)); Frame(); return "hold " + arg;
            case "free": Input.ReleaseKey(Enum.Parse<KeyCode>(arg, true)); Frame(); return "free " + arg;
            case "click": return Click(arg);
            case "show": return Show(arg);
            case "scene": Engine.LoadNow(arg); return "scene " + arg;
            default: return "commands: frames N, down, up, move X Y, key K, hold K, free K, click PATH, show [PATH], scene NAME, quit";
        }
    }

    static readonly Stopwatch clock = Stopwatch.StartNew();
    static long due;

    /// <summary>One frame in real time: 0.02 s, the engine's fixed step, as Unity runs them.</summary>
    static void Frame()
    {
        due = Math.Max(due, clock.ElapsedMilliseconds) + 20;
        Engine.Frame();
        int wait = (int)(due - clock.ElapsedMilliseconds);
        if (wait > 0) Thread.Sleep(wait);
    }

    /// <summary>The object at a path such as "Canvas/Over/Replay", active only.</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Split('/', 2);
        var root = GameObject.Find(parts[0]);
        var t = root == null || parts.Length == 1 ? root?.transform : root.transform.Find(parts[1]);
        return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
    }

    /// <summary>Presses the button at that path, as a tap on it would; then one frame runs.</summary>
    public static string Click(string path)
    {
        var go = Find(path);
        var button = go?.GetComponent<Button>();
        if (button == null || !button.enabled) return "no button to click at " + path;
        EventSystem.current.currentSelectedGameObject = go;
        button.onClick.Invoke();
        Frame();
        return "clicked " + path;
    }

    /// <summary>The visible state: active objects with their text, image or sprite; the ball; gold and levels.</summary>
    public static string Show(string path)
    {
        var roots = path == null
            ? Engine.Roots().Where(g => g.activeSelf).Select(g => g.transform)
            : new[] { Find(path)?.transform }.Where(t => t != null);
        var lines = roots.SelectMany(t => Describe(t, t.parent == null ? t.name : path)).ToList();
        if (Player.instance != null) lines.Add($"ball {Player.instance.transform.position}");
        lines.Add($"gold {CurrencyController.Gold}  CurLevel {Prefs.CurLevel}  PassLevel {Prefs.PassLevel}  CurSkin {Prefs.CurSkin}  scene {SceneManager.GetActiveScene().name}");
        return string.Join(Environment.NewLine, lines);
    }

    static System.Collections.Generic.IEnumerable<string> Describe(Transform t, string path)
    {
        var text = t.GetComponent<Text>()?.text ?? t.GetComponent<TextMesh>()?.text;
        var image = t.GetComponent<Image>();
        var sprite = t.GetComponent<SpriteRenderer>();
        string what = text != null && text != "" ? $"\"{text}\"" : image != null ? $"[{image.sprite?.name}{(image.fillAmount < 1 ? $" {image.fillAmount:0.00}" : "")}]"
            : sprite != null && sprite.enabled && sprite.sprite != null ? $"<{sprite.sprite.name}>" : null;
        if (what != null) yield return path + " " + what;
        foreach (Transform child in t)
            if (child.gameObject.activeSelf)
                foreach (var line in Describe(child, path + "/" + child.name)) yield return line;
    }
}
