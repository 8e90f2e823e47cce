using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game once and starts every test from fresh prefs, state and recordings; the helpers
/// play through the start's own commands (frames, taps, clicks) and read what a player sees.
/// </summary>
public abstract class Harness
{
    static int interstitials;

    static Harness()
    {
        EventManger.AddListener("InterstitialAdShow", _ => interstitials++);
    }

    readonly int eventsBefore, interstitialsBefore = interstitials;
    protected static string Recordings => Path.Combine(Application.persistentDataPath, "Recordings");

    protected Harness()
    {
        Scenes.Boot(Path.Combine(Path.GetTempPath(), "ropeswing-tests"));
        PlayerPrefs.DeleteAll();
        var gc = GameController.GetGameController();
        gc.isMe = gc.isMovie = gc.isGameMovie = gc.IsStartMagnet = false;
        gc.actionTimeRec.Clear();
        gc.PlayRange = 1;
        gc.StarsNumber = gc.CurStarsNumber = gc.LevelStarsNumber = gc.LevelCurStarsNumber = 0;
        Application.quitRequested = false;
        track = null;
        if (Directory.Exists(Recordings)) Directory.Delete(Recordings, true);
        eventsBefore = Scenes.server.Events.Length;
        Engine.errors.Clear();
    }

    /// <summary>When set, the ball's position after every frame that Frames or Until runs.</summary>
    protected static List<Vector3> track;

    static void Step()
    {
        Engine.Frame();
        if (Player.instance != null) track?.Add(Player.instance.transform.position);
    }

    protected static void Frames(int n) { for (int i = 0; i < n; i++) Step(); }
    protected static string Run(params string[] words) => Program.Run(words);
    protected static void Load(string scene) => Engine.LoadNow(scene);

    /// <summary>Runs frames, sleeping a little each (server replies come on their own), until done or the cap.</summary>
    protected static bool Until(Func<bool> done, int cap = 5000)
    {
        for (int i = 0; i < cap && !done(); i++) { Step(); Thread.Sleep(1); }
        return done();
    }

    protected static GameObject Find(string path) => Program.Find(path);
    protected static bool Shown(string path) => Find(path) != null;
    protected static string Text(string path) => Find(path).GetComponent<Text>().text;
    protected static string SpriteOf(string path) => Find(path).GetComponent<SpriteRenderer>().sprite.name;
    protected static Image ImageAt(string path) => Find(path).GetComponent<Image>();
    protected static void Click(string path) => Assert.StartsWith("clicked", Program.Click(path));
    protected static int Gold => CurrencyController.Gold;
    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    protected static AudioSource Audio => GameObject.Find("MainCamera").GetComponent<AudioSource>();

    /// <summary>Server lines printed since the test began.</summary>
    protected string[] Events => Scenes.server.Events.Skip(eventsBefore).ToArray();
    protected bool ServerPrinted(string line) => Until(() => Events.Contains(line));
    protected int Interstitials => interstitials - interstitialsBefore;

    /// <summary>One tap held for some frames, then released.</summary>
    protected static void Tap(int hold = 45, int after = 5)
    {
        Input.PressMouse();
        Frames(1 + hold);
        Input.ReleaseMouse();
        Frames(1 + after);
    }

    /// <summary>The README's winning input for level 1: seven swings to the finish, from the scene's start.</summary>
    protected static void WinByTaps(int framesRun = 0)
    {
        Frames(110 - framesRun);
        for (int i = 0; i < 7; i++) Tap();
        Assert.True(Until(() => Shown("Canvas/LevelComplete"), 300));
    }

    /// <summary>Waits for the ball to appear (2 s) and puts it at a point, at rest.</summary>
    protected static void Put(float x, float y, bool appear = true)
    {
        if (appear) Frames(105);
        Player.instance.transform.position = new Vector3(x, y);
        Player.instance.rb2d.velocity = Vector2.zero;
    }

    /// <summary>Reaches the finish line at once (the ball set on it) and waits for the complete panel.</summary>
    protected static void QuickWin(bool appear = true) { Put(40, 2, appear); Assert.True(Until(() => Shown("Canvas/LevelComplete"), 300)); }

    /// <summary>Drops below y = -10 at once and waits until the loss is handled (panel or reload).</summary>
    protected static void QuickLoss(bool appear = true)
    {
        var ball = Player.instance;
        Put(0, -11, appear);
        Assert.True(Until(() => Shown("Canvas/Over") || Player.instance != ball, 300));
    }

    /// <summary>A recording in the game's ×100 units: a straight run at y 2 from x 0 past x, over the given frames.</summary>
    protected static string Recording(float x, int frames) => JsonUtility.ToJson(new PlayerMovieDataList
    {
        d = Enumerable.Range(0, frames + 1).Select(i => new PlayerMovieData
        {
            p = new Vector3(100 * x * i / frames, 200, 0),
            a = new Quaternion(0, 0, 0, 100),
        }).ToArray()
    });

    /// <summary>What the game prints to the console while the action runs.</summary>
    protected static string Printed(Action action)
    {
        var before = Console.Out;
        var text = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(text));
        try { action(); }
        finally { Console.SetOut(before); }
        return text.ToString();
    }

    protected static List<GameObject> Named(string name) =>
        Engine.Roots().Where(g => g.name == name && g.activeSelf).ToList();
}
