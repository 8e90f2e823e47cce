/*
 * Presses the buttons on the level panels and checks the scene that loads and the Prefs, gold and
 * printed analytics afterwards. Wins and losses come from QuickWin and QuickLoss, buttons are
 * pressed by object path, and Printed and ServerPrinted capture the text that tracking and uploads
 * write.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The panels' buttons: navigation, rewarded videos and the magnet, analytics.</summary>
public class NavigationTests : Harness
{
    [Fact]
    public void ReplayLevelSelectionAndHomeLoadTheirScenesAndOnlyClearedLevelsOpen()
    {
        Load("1");
        QuickWin();
        var ball = Player.instance;
        Click("Canvas/LevelComplete/Replay");
        Assert.Equal("1", Scene);
        // Replay loads scene 1 again with a new ball instead of resetting the old one.
        Assert.NotSame(ball, Player.instance);
        QuickLoss();
        Click("Canvas/Over/LevelSelection");
        Assert.Equal("LevelSelection", Scene);
        // Pressing a locked level prints the unlock message and leaves the selection scene in
        // place.
        Assert.Contains("Need to unlock", Printed(() => Click("Canvas/2")));
        Assert.Equal("LevelSelection", Scene);
        Click("Canvas/1");
        Assert.Equal("1", Scene);
        QuickLoss();
        Click("Canvas/Over/Home");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void ALevelOpenedFromTheSelectionPlaysAndIsCreditedAsItself()
    {
        // Levels 1 to 4 are passed and PassLevel is 5, so button 3 opens a level already cleared.
        for (int level = 1; level <= 4; level++) Prefs.SetLevelPass(level);
        Prefs.CurLevel = Prefs.PassLevel = 5;
        Load("LevelSelection");
        Click("Canvas/3");
        Frames(1);
        Assert.Equal("Level - 3", Text("Canvas/Level/lvl"));
        QuickWin();
        // Replaying level 3 leaves PassLevel at 5 and level 5's pass value at 0, while the upload
        // names level 3.
        Assert.Equal(5, Prefs.PassLevel);
        Assert.Equal(0, Prefs.GetLevelPass(5));
        Assert.True(ServerPrinted("server: Game win {\"Level\":3,\"starRating\":1}"));
    }

    [Theory]
    [InlineData(129, "51")] // level 130 is past MaxLevle 100: scenes cycle through 21..100
    [InlineData(4, "5")]
    public void NextLevelLoadsThePassedLevelCyclingPastMaxLevle(int passed, string scene)
    {
        Prefs.PassLevel = passed;
        Load("1");
        QuickWin(); // the first clear counts one more
        Click("Canvas/LevelComplete/Next");
        Assert.Equal(scene, Scene);
        // For 4 passed the win makes 5, so Next loads "5" and CurLevel becomes 5; for 129 it
        // becomes 130 and the scene is "51".
        Assert.Equal(passed + 1, Prefs.CurLevel);
    }

    [Theory]
    [InlineData(50, 10, 1f, "s5")] // level 50 reaches secret 10 (10 x MaxSecret 5); s1..s5 wrap, 10 -> s5
    [InlineData(4, 1, 0.8f, "4")] // short of secret 1 (level 5): the bar shows 4 of 5, the button is off
    public void NextSecretOpensByLevelProgressAndWrapsPastMaxSecret(int level, int passedSecret, float bar, string scene)
    {
        Prefs.CurLevel = level;
        Prefs.PassSecretLevel = passedSecret;
        Load(level.ToString());
        QuickWin();
        // With level 4 and one secret passed the bar reads 4 of 5, 0.8, and the press leaves scene
        // "4"; level 50 opens s5.
        Assert.Equal(bar, ImageAt("Canvas/LevelComplete/NextStcret/NextStcret").fillAmount, 3);
        Program.Click("Canvas/LevelComplete/NextStcret/NextStcret");
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void RewardedVideosSkipTheLevelDoubleTheGoldAndStartTheNextWithTheMagnet()
    {
        Load("1");
        QuickLoss();
        // VideoNext after a loss goes straight to scene 2 and counts level 1 as passed.
        Click("Canvas/Over/VideoNext");
        Assert.Equal("2", Scene);
        Assert.Equal(2, Prefs.PassLevel);
        QuickWin();
        Click("Canvas/LevelComplete/Double");
        // Double adds the one-star reward a second time.
        Assert.Equal(2 * Prefs.StarReward[0], Gold);
        Click("Canvas/LevelComplete/VideoMagnetNext");
        Assert.Equal("3", Scene);
        Frames(105);
        Assert.True(Shown("CamRig/magnet"));
    }

    [Fact]
    public void VideoMagnetRetryStartsTheLevelWithTheWideMagnetReachUntilTheRunEnds()
    {
        Load("1");
        QuickLoss();
        Click("Canvas/Over/VideoMagnetNext2");
        Assert.Equal("1", Scene);
        Put(0, -5); // 11.7 from hook1: past level 1's reach of 8, within the magnet's 20
        Assert.True(Shown("CamRig/magnet"));
        // PlayRange is 5 during the magnet run and back to 1, with the magnet hidden, once the run
        // is lost.
        Assert.Equal(5, GameController.GetGameController().PlayRange);
        Frames(1);
        Run("down");
        Assert.Equal("hookActive", SpriteOf("hook1"));
        Run("up");
        QuickLoss(false);
        Assert.False(Shown("CamRig/magnet"));
        Assert.Equal(1, GameController.GetGameController().PlayRange);
    }

    [Fact]
    public void LevelFourClearReportsItsMilestoneAPurchaseIsTrackedAndEventsReachTheServer()
    {
        Prefs.CurLevel = 4;
        Load("4");
        string printed = Printed(() =>
        {
            QuickWin();
            // The purchase is called directly so its tracking line lands in the same captured
            // output as the level-4 event.
            Find("Services").GetComponent<AppsFlyerStartUp>().purchase();
        });
        Assert.Contains("AppsFlyer: LEVEL_4 af_LevelComplete=4, af_starRating=1", printed);
        Assert.Contains("AppsFlyer: af_purchase af_currency=USD, af_revenue=0.99, af_quantity=1", printed);
        Assert.True(ServerPrinted("server: Game win {\"Level\":4,\"starRating\":1}"));
    }
}
