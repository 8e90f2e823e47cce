/*
 * Drives whole levels through the shared Harness helpers and checks the results in the scene, the
 * saved Prefs and the printed server lines: winning by taps, losing by idling, star shares and
 * gold, loss interstitials, hook choice, drag steering, camera and background scrolling, platform
 * sprites, keys and the HUD. Each test calls Load with a scene name, moves play on with Frames,
 * Until, Put, Run or the quick win and loss helpers, and then reads objects by their hierarchy
 * path. Any Prefs value a test needs is set before Load.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing a level: win, loss, stars, hooks, the HUD, the camera, platforms and keys.</summary>
public class LevelTests : Harness
{
    [Fact]
    public void TapsAndReleasesWinLevelOneWithOneStarGoldAndTheClearRecorded()
    {
        // The run count for scene "1" is read before play, so the last assertion can require this
        // win to add to it whatever earlier tests left.
        int runs = Scenes.server.RunsOf("1");
        Load("1");
        Frames(90);
        // At this point the ball's scale is still zero and the go sound has played; the taps come
        // only after both.
        Assert.Equal(Vector3.zero, Player.instance.transform.localScale);
        Assert.Equal("Sounds/go", Audio.lastOneShot.name);
        WinByTaps(90);
        // The tap route ends with a share of 33%, the same text the rating theory expects when one
        // star of three is picked.
        Assert.Equal("33%", Text("Canvas/LevelComplete/StarsJdt/Text"));
        Frames(80);
        Assert.True(Shown("Canvas/LevelComplete/Stars/1/Image"));
        Assert.False(Shown("Canvas/LevelComplete/Stars/2/Image"));
        Assert.Equal(Prefs.StarReward[0].ToString(), Text("Canvas/LevelComplete/reward/num"));
        Assert.Equal(Prefs.StarReward[0], Gold);
        // A first clear of level 1 moves PassLevel from 1 to 2.
        Assert.Equal(2, Prefs.PassLevel);
        Assert.True(ServerPrinted("server: Game win {\"Level\":1,\"starRating\":1}"));
        // Until polls, so the upload may arrive some frames after the win.
        Assert.True(Until(() => Scenes.server.RunsOf("1") > runs));
    }

    [Fact]
    public void FromLevelFifteenTheReachIsShortestAndLongerSwingsStillWin()
    {
        // Both values are 15 before Load, so the scene starts as the newest unlocked level.
        Prefs.CurLevel = Prefs.PassLevel = 15;
        Load("15");
        Frames(110);
        for (int i = 0; i < 6; i++) Tap(50, 15);
        Assert.True(Until(() => Shown("Canvas/LevelComplete"), 300));
        // A clear raises PassLevel by one, here from 15 to 16.
        Assert.Equal(16, Prefs.PassLevel);
    }

    [Fact]
    public void DoingNothingLosesWithTheFailSoundThenTheOverPanelAndUploadsTheLoss()
    {
        int runs = Scenes.server.RunsOf("1");
        Load("1");
        // With no input the test waits up to 400 frames for the ball's SpriteRenderer to be
        // disabled.
        Assert.True(Until(() => !Player.instance.GetComponent<SpriteRenderer>().enabled, 400));
        Assert.Equal("Sounds/fail", Audio.lastOneShot.name);
        // The fail sound plays first and the Over panel follows only after 50 more frames.
        Assert.False(Shown("Canvas/Over"));
        Frames(50);
        Assert.True(Shown("Canvas/Over"));
        Assert.Equal("0%", Text("Canvas/Over/StarsJdt/Text"));
        Assert.True(ServerPrinted("server: Game lose {\"Level\":1,\"starRating\":1}"));
        Assert.True(Until(() => Scenes.server.RunsOf("1") > runs));
    }

    [Theory]
    [InlineData(3, "100%", 3)] // 80% and up
    [InlineData(2, "66%", 2)]  // 50% and up
    [InlineData(1, "33%", 1)]  // below 50%
    [InlineData(-1, "100%", 3)] // a level without stars counts as full
    public void StarRatingFollowsTheShareOfStarsPickedUp(int picked, string share, int stars)
    {
        Load("1");
        // A negative count is the no-star case: every star is deactivated before play, and
        // Take(-1) below yields nothing, so no star is visited.
        if (picked < 0)
            foreach (var star in GameObject.FindGameObjectsWithTag("star")) star.SetActive(false);
        Frames(105);
        foreach (var star in GameObject.FindGameObjectsWithTag("star").Take(picked))
        {
            // Each star's x is used with height 3, and Frames(1) between stars lets each pickup
            // count before the next Put.
            Put(star.transform.position.x, 3, false);
            Frames(1);
        }
        QuickWin(false);
        Frames(80);
        Assert.Equal(share, Text("Canvas/LevelComplete/StarsJdt/Text"));
        // Images 1 up to the rating are shown and the rest hidden; for a rating of 2, image 3 is
        // off.
        for (int i = 1; i <= 3; i++) Assert.Equal(i <= stars, Shown($"Canvas/LevelComplete/Stars/{i}/Image"));
        // The gold equals StarReward at index rating minus one, for example StarReward[2] for
        // three stars.
        Assert.Equal(Prefs.StarReward[stars - 1], Gold);
    }

    [Theory]
    [InlineData("3", true)]    // a level: the first loss reloads at once, the second shows the ad and the panel
    [InlineData("203", false)] // a race: every loss replays, the second after the ad
    public void FromLoseAdLevelEverySecondLossShowsAnInterstitial(string scene, bool panel)
    {
        Prefs.CurLevel = Prefs.LoseAdLevel;
        Load(scene);
        var first = Player.instance;
        QuickLoss();
        // The first loss reloads the scene, so a new Player instance replaces the old one, with no
        // panel and no ad.
        Assert.NotSame(first, Player.instance);
        Assert.False(Shown("Canvas/Over"));
        Assert.Equal(0, Interstitials);
        QuickLoss();
        Assert.Equal(1, Interstitials);
        // After the ad only the level scene shows the Over panel; the race scene 203 replays
        // instead.
        Assert.Equal(panel, Shown("Canvas/Over"));
    }

    [Theory]
    [InlineData(5, 5.5f)] // ahead and above beats the closer hook behind and above
    [InlineData(5, 6.5f)] // ahead and below beats the closer hook behind and below
    public void TapTakesTheHookAheadBeforeACloserHookBehind(float x, float y)
    {
        Load("1");
        Put(x, y);
        Frames(1);
        Run("down");
        // The chosen hook takes the hookActive sprite and shows its circle, while hook1 keeps the
        // plain sprite.
        Assert.Equal("hookActive", SpriteOf("hook2"));
        Assert.True(Shown("hook2/circle"));
        Assert.Equal("hook", SpriteOf("hook1"));
    }

    [Theory]
    [InlineData(200, 2.02f)] // a 150-pixel drag right pushes 5 units/s right
    [InlineData(-200, 0.36f)] // left: 5 units/s left
    [InlineData(0, 1.02f)]
    public void HorizontalDragWhileHangingPushesTheBallThatWay(int drag, float x)
    {
        Load("1");
        // The pointer is placed at 540,500 before the press, so the later move is a drag measured
        // from there.
        Put(0, 2);
        Run("move", "540", "500");
        Run("down");
        Frames(3);
        Run("move", (540 + drag).ToString(), "500");
        Frames(10);
        // With no drag the ball ends at x 1.02, +200 pixels moves it to 2.02 and −200 to 0.36,
        // compared to one decimal.
        Assert.Equal(x, Player.instance.transform.position.x, 1);
    }

    [Fact]
    public void CameraFollowsTheBallScrollsTheBackgroundsAndRaceCameraZooms()
    {
        Prefs.CurBGSkin = 2;
        Prefs.CurLevel = 7;
        Load("7");
        Put(10.8f, 2);
        Frames(20);
        Assert.Equal("Bg/bg2_1_1", SpriteOf("CamRig/BG1"));
        var bg3 = Find("CamRig/BG3").GetComponent<Renderer>().material;
        Assert.Equal("Bg/bg2_1_3", bg3.mainTexture.name);
        // The far layer's offset is the ball's x over 27 (10.8/27 = 0.4) and the middle layer's is
        // x over 81 (about 0.133).
        Assert.Equal(10.8f / 27, bg3.mainTextureOffset.x, 3);
        Assert.Equal(10.8f / 81, Find("CamRig/BG2").GetComponent<Renderer>().material.mainTextureOffset.x, 3);
        // The rig stands 2.5 units ahead of the ball at 10.8, so at 13.3.
        Assert.Equal(13.3f, Find("CamRig").transform.position.x, 3);
        Assert.False(Shown("CamRig/Secret"));
        Load("s1");
        Frames(1);
        Assert.True(Shown("CamRig/Secret"));
        Load("200");
        Put(0, 7);
        // A static body holds the ball at height 7 while the race camera settles over 100 frames.
        Player.instance.rb2d.bodyType = RigidbodyType2D.Static;
        Frames(100);
        Assert.Equal(12, Camera.main.orthographicSize, 2);
        Assert.Equal(4, Camera.main.transform.localPosition.y, 2);
    }

    [Fact]
    public void PlatformAnimatesOnContactAndTheBouncePlatformLaunchesTheBall()
    {
        Load("1");
        Put(13, -3);
        // Contact steps the platform to platform3, holds it for at least five frames, then returns
        // it to platform1.
        Assert.True(Until(() => SpriteOf("Platform") == "platform3", 40));
        Frames(5);
        Assert.Equal("platform3", SpriteOf("Platform"));
        Assert.True(Until(() => SpriteOf("Platform") == "platform1", 10));
        Put(13, -3, false); // a second contact plays the frames again from the first
        Assert.True(Until(() => SpriteOf("Platform") != "platform1", 40));
        Assert.Equal("platform2", SpriteOf("Platform"));
        // The bounce platform switches to bounce2 on contact and throws the ball above y −2.5
        // within 20 frames.
        Put(25, -3, false);
        Assert.True(Until(() => SpriteOf("Bounce") == "bounce2", 40));
        Assert.True(Until(() => Player.instance.transform.position.y > -2.5f, 20));
        Assert.True(Until(() => SpriteOf("Bounce") == "bounce1", 20));
        Assert.True(Until(() => SpriteOf("Bounce") != "bounce1", 150)); // the ball falls back on it
        Assert.Equal("bounce2", SpriteOf("Bounce"));
    }

    [Fact]
    public void HoldingCWhileReleasingRSavesTheRunAndEscapeTwiceQuits()
    {
        Load("1");
        QuickLoss();
        Run("hold", "C");
        Run("key", "R");
        // Single fails unless the held C and the pressed R wrote exactly one recording file.
        var file = Path.GetFileName(Directory.GetFiles(Recordings).Single());
        Assert.NotEmpty(UserData.GetManager().GetRecJson(file).d);
        Run("key", "Escape");
        // The first Escape only shows a toast, and a second one requests quitting.
        Assert.Equal("Press again!", Text("Toast/Text"));
        Assert.False(Application.quitRequested);
        Run("key", "Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void HudShowsLevelStarsProgressTheTapMarkerAndTheGuide()
    {
        Prefs.CurLevel = 2;
        Load("2");
        Frames(60);
        Assert.Equal("Level - 2", Text("Canvas/Level/lvl"));
        Assert.Equal("0/3", Text("Canvas/Level/starsNum/Text"));
        Assert.True(Shown("Canvas/guide1/1"));
        Put(10, 2);
        Frames(1);
        // With the ball at x 10 in level 2 the progress bar fill reads 0.25.
        Assert.Equal(0.25f, ImageAt("Canvas/Level/jd").fillAmount, 3);
        Run("move", "700", "1000");
        Run("down");
        // The press at 700,1000 places the Click marker at local 160,40; the release hides the
        // guide, and the marker is gone 50 frames later.
        Assert.Equal(new Vector3(160, 40), Find("Canvas/Click(Clone)").transform.localPosition);
        Assert.True(Shown("Canvas/guide1/2"));
        Run("up");
        Assert.False(Shown("Canvas/guide1"));
        Frames(50);
        Assert.False(Shown("Canvas/Click(Clone)"));
    }
}
