/*
 * Plays back recorded runs, the player's own, a stored demo and ghosts from local storage or the
 * server, and checks positions, panels and timers. Recordings are saved through SaveRecJson or
 * SetLevelData before Load, and a test that assigns the track list reads it afterwards as the
 * ball's path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Recordings played back: the own run, the stored demo run and ghosts, local and from the server.</summary>
public class ReplayTests : Harness
{
    [Fact]
    public void ReplayMovieShowsTheMoviePanelAndSkipEndsItInTheCompletePanel()
    {
        Load("1");
        WinByTaps();
        // Gold is noted first so the replay can be shown to add none.
        int gold = Gold;
        Click("Canvas/LevelComplete/ReplayMovie");
        Frames(150);
        Assert.True(Shown("Canvas/Movie"));
        Assert.False(Shown("Canvas/Level"));
        // The movie timer reads two numbers joined by a colon and has left 0:0.
        Assert.Matches(@"^\d+:\d+$", Text("Canvas/Movie/time"));
        Assert.NotEqual("0:0", Text("Canvas/Movie/time"));
        Assert.True(Player.instance.transform.position.x > 0);
        Click("Canvas/Movie/skip");
        Assert.False(Shown("Canvas/Movie/skip"));
        Assert.True(Until(() => Shown("Canvas/LevelComplete"), 30));
        Assert.Equal(gold, Gold);
    }

    [Fact]
    public void RecordingIsStoredInHundredthsAndReplaysToTheSamePositions()
    {
        Load("1");
        track = new List<Vector3>();
        WinByTaps();
        var live = track;
        // The stored position is in hundredths of a unit, so an x between 3900 and 4200 means 39
        // to 42 units.
        var stored = GameController.GetGameController().actionTimeRec.Last().p;
        Assert.InRange(stored.x, 3900, 4200);
        Click("Canvas/LevelComplete/ReplayMovie");
        track = new List<Vector3>();
        Assert.True(Until(() => Shown("Canvas/LevelComplete"), 700));
        // Each replayed point lies within 0.15 of some live point, and the last one equals the
        // stored x divided by 100.
        Assert.All(track, p => Assert.Contains(live, q => (p - q).magnitude < 0.15f));
        Assert.Equal(stored.x / 100, track.Last().x, 3);
    }

    [Fact]
    public void GamePlayButtonPlaysTheStoredDemoRunInMovieMode()
    {
        // The run saved under "1-1" is what GamePlay plays; the ball passes x 20 at height 2.
        UserData.GetManager().SaveRecJson("1-1", Recording(41, 100));
        Load("1");
        QuickLoss();
        Click("Canvas/Over/GamePlay");
        Assert.True(Until(() => Player.instance.transform.position.x > 20, 300));
        Assert.True(Shown("Canvas/Movie"));
        Assert.Equal(2, Player.instance.transform.position.y, 3);
        Assert.True(Until(() => Shown("Canvas/LevelComplete"), 100));
    }

    [Fact]
    public void FiveLocalGhostsReplayTheirStoredRunsAndLeaveAtTheEnd()
    {
        for (int i = 1; i <= 5; i++) UserData.GetManager().SaveRecJson("150-" + i, Recording(10 * i, 100));
        Prefs.RaceLevel = 90; // scenes over 100 also ask the server for race ghosts: none for this race
        Load("150");
        Frames(105);
        Run("down"); // the player hangs on meanwhile
        // All five ghosts appear, one passes x 45, each stays at height 2, and all are removed
        // within 300 frames.
        Assert.True(Until(() => Named("PlayerClone(Clone)").Count == 5, 200));
        Assert.True(Until(() => Named("PlayerClone(Clone)").Any(g => g.transform.position.x > 45), 200));
        Assert.All(Named("PlayerClone(Clone)"), g => Assert.Equal(2, g.transform.position.y, 3));
        Assert.True(Until(() => Named("PlayerClone(Clone)").Count == 0, 300));
    }

    [Fact]
    public void ServerGhostFetchesTheFirstStoredRunOfTheLevelAndPlaysIt()
    {
        UrlController.instance.SetLevelData(0, "60", 3, 0, Recording(30, 100));
        Assert.True(SpinWait.SpinUntil(() => Scenes.server.RunsOf("60") == 1, 5000));
        // replayIndex is reset to 0 so the ghost takes the first stored run of level 60.
        PlayerReplay.replayIndex = 0;
        Load("60");
        Assert.True(Until(() => Named("PlayerReplay(Clone)").Any(g => g.transform.position.x > 29)));
        var ghost = Named("PlayerReplay(Clone)").First(g => g.transform.position.x > 29);
        // The ghost's name label begins with the level number and an underscore.
        Assert.StartsWith("60_", ghost.transform.Find("name").GetComponent<TextMesh>().text);
    }
}
