using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game once and starts every test from fresh prefs, state and the named scene.</summary>
public abstract class Harness
{
    protected Harness()
    {
        Scenes.Boot(Path.Combine(Path.GetTempPath(), "ropeswing-tests"));
        PlayerPrefs.DeleteAll();
        var gc = GameController.GetGameController();
        gc.isMe = gc.isMovie = gc.isGameMovie = gc.IsStartMagnet = false;
        gc.actionTimeRec.Clear();
        gc.PlayRange = 1;
        gc.StarsNumber = gc.CurStarsNumber = gc.LevelStarsNumber = gc.LevelCurStarsNumber = 0;
        Engine.errors.Clear();
    }

    protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
    protected static string Run(params string[] words) => Program.Run(words);
}

public class SmokeTest : Harness
{
    [Fact]
    public void LevelOneStarts()
    {
        Engine.LoadNow("1");
        Frames(110);
        Assert.NotNull(Player.instance);
        Assert.Empty(Engine.errors);
    }
}
