using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Races (scene 200 and up): ghosts, progress markers, the ranking and its reward.</summary>
public class RaceTests : Harness
{
    static List<Transform> Rows => Find("Canvas/LevelComplete/rank/grid").transform.Cast<Transform>().ToList();
    static string RowText(Transform row, string child) => row.Find(child).GetComponent<Text>().text;

    /// <summary>Hangs on the first hook until the condition holds, then lets go and sets the ball on the finish.</summary>
    static void HangThenFinish(System.Func<bool> until)
    {
        Frames(105);
        Run("down");
        Assert.True(Until(until));
        Run("up");
        QuickWin(false);
    }

    [Fact]
    public void RaceAgainstServerAndLocalGhostsRanksTheFinishersAndGoesOnToTheNextRace()
    {
        Prefs.RaceLevel = Prefs.PassRaceLevel = 4;
        for (int i = 1; i <= 5; i++) UserData.GetManager().SaveRecJson("203-" + i, Recording(41, 2000)); // 40 s
        for (int i = 0; i < 2; i++) UrlController.instance.SetLevelData(1, "203", 40, 100, Recording(41, 200)); // 4 s
        Assert.True(SpinWait.SpinUntil(() => Scenes.server.RunsOf("203") == 2, 5000));
        Load("203");
        Frames(76); // the ball asks the server for its ghosts at 1.5 s; the local ones come from 2 s
        int frames = 76;
        Assert.True(Until(() => { Thread.Sleep(50); return Named("PlayerClone(Clone)").Count == 2 || ++frames > 100; }));
        Assert.Equal(2, Named("PlayerClone(Clone)").Count);
        WinByTaps(frames); // the level-1 taps, through the race's hooks and past its ghosts

        Assert.DoesNotContain(Engine.errors, e => e.StackTrace.Contains(nameof(StarTriggerScript))); // a race counts no stars
        Assert.Equal(7, Find("Canvas/Level/jd/you").transform.childCount);
        Assert.Equal(1, Find("Canvas/Level/jd/me").transform.childCount);
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Rows.Select(r => RowText(r, "rankiText")));
        Assert.Equal(new[] { "4", "4" }, Rows.Take(2).Select(r => RowText(r, "time").Split(':')[0])); // their 4 s run, timed from the ball's appearance
        Assert.Equal("cloneMe(Clone)", Rows[2].name);
        Assert.Equal(new[] { "race7", "race8", "race9" }, Rows.Take(3).Select(r => r.Find("rankimage").GetComponent<Image>().sprite.name));
        Assert.False(Rows[3].Find("rankimage").gameObject.activeSelf);
        Assert.Equal(Prefs.RaceReward[2].ToString(), RowText(Rows[2], "reward"));
        Assert.Equal(Prefs.RaceReward[2], Gold);
        Click("Canvas/LevelComplete/Next");
        Assert.Equal("204", Scene);
    }

    [Fact]
    public void PlayerBelowFourthGetsTheRewardOfTheirOwnRow()
    {
        Prefs.RaceLevel = Prefs.PassRaceLevel = 7;
        Load("206"); // no recordings: the five local ghosts finish as soon as they show
        int frames = 0;
        HangThenFinish(() => ++frames > 130); // the last ghost is gone by 4.5 s

        Assert.Equal(new[] { "1", "2", "3", "4", "6" }, Rows.Select(r => RowText(r, "rankiText")));
        Assert.Equal("cloneMe(Clone)", Rows[4].name);
        Assert.Equal(Prefs.RaceReward[5].ToString(), RowText(Rows[4], "reward"));
        Assert.Equal(Prefs.RaceReward[5], Gold);
    }
}
