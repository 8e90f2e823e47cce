/*
 * Checks skin and background unlocks from level clears and from purchases in the Menu shop,
 * reading Prefs, gold and sprite names afterwards. OpenShop credits the gold and loads Menu, and
 * the three path prefixes reach the shop's coin, video and background grids by cell number.
 */
using UnityEngine;
using Xunit;

/// <summary>Skins and backgrounds: unlocks on a clear, the shop's coin, video and background cells, the shop background.</summary>
public class SkinTests : Harness
{
    const string Coins = "Canvas/SnapScrollRect/0/grid/", Videos = "Canvas/SnapScrollRect/1/grid/", Backgrounds = "Canvas/SnapScrollRect/2/grid/";

    /// <summary>
    /// The gold is credited before Load so the shop opens with that balance.
    /// </summary>
    static void OpenShop(int gold)
    {
        CurrencyController.CreditGold(gold);
        Load("Menu");
        Frames(1);
    }

    [Fact]
    public void ClearingLevelOneUnlocksItsSkinAndEquipNowWearsIt()
    {
        Load("1");
        QuickWin();
        Assert.True(Shown("Canvas/equip"));
        // Clearing level 1 offers skin 4, shown as character401, and EquipNow makes it the current
        // skin.
        Assert.Equal("character401", ImageAt("Canvas/equip/play").sprite.name);
        Click("Canvas/equip/EquipNow");
        Assert.False(Shown("Canvas/equip"));
        Assert.Equal(4, Prefs.CurSkin);
    }

    [Fact]
    public void SecretClearUnlocksTheSecretSkinAndReturnKeepsTheCurrentSkin()
    {
        // With skin 4 already unlocked the secret clear offers skin 6, sets its lock entry to 1
        // and moves PassSecretLevel to 2.
        Prefs.SetSkinLock(4); // level 1's skin, which would come first
        Load("s1");
        QuickWin();
        Assert.Equal("character601", ImageAt("Canvas/equip/play").sprite.name);
        Assert.Equal(1, Prefs.GetSkinLock()[6]);
        Assert.Equal(2, Prefs.PassSecretLevel);
        Click("Canvas/equip/ReturnEquipNow");
        Assert.False(Shown("Canvas/equipbg"));
        // ReturnEquipNow closes the offer and CurSkin stays 1.
        Assert.Equal(1, Prefs.CurSkin);
    }

    [Fact]
    public void ShopListsCoinSkinsWithFramesAndPricesBuysOneAndReturnCloses()
    {
        OpenShop(150);
        // The current skin 1 has the selected frame and is free; skin 2 shows frameNo and a price
        // of 100.
        Assert.Equal("frameSelect", ImageAt(Coins + "1").sprite.name);
        Assert.True(Shown(Coins + "1/select"));
        Assert.Equal("Free", Text("Canvas/tiaojian"));
        Assert.Equal("frameNo", ImageAt(Coins + "2").sprite.name);
        Assert.Equal("100", Text(Coins + "2/unLock/level"));
        Assert.False(Shown(Coins + "4")); // a level skin is not sold
        Click(Coins + "2");
        Assert.Equal(2, Prefs.CurSkin);
        // Buying skin 2 for 100 out of 150 equips it and leaves 50.
        Assert.Equal(50, Gold);
        Assert.False(Shown(Coins + "2/unLock"));
        Assert.Equal("100 coins", Text("Canvas/tiaojian"));
        Click(Coins + "1");
        Assert.Equal(1, Prefs.CurSkin);
        Click("Canvas/Return");
        Assert.False(Shown("Canvas"));
    }

    [Fact]
    public void WithALevelSkinCurrentAShopSkinIsSelected()
    {
        // The level skin 4 is current, and clicking coin cell 1 switches back to skin 1.
        Prefs.SetSkinLock(4);
        Prefs.CurSkin = 4;
        OpenShop(0);
        Click(Coins + "1");
        Assert.Equal(1, Prefs.CurSkin);
        Assert.True(Shown(Coins + "1/select"));
    }

    [Fact]
    public void VideoSkinUnlocksAfterTheRewardedVideo()
    {
        OpenShop(0);
        Assert.True(Shown(Videos + "7/unLock"));
        // The video skin 7 unlocks on click and is uploaded by its sprite path.
        Click(Videos + "7");
        Assert.Equal(7, Prefs.CurSkin);
        Assert.False(Shown(Videos + "7/unLock"));
        Assert.True(ServerPrinted("server: Menu LockSkinVideo {\"Skin\":\"play/character701\"}"));
    }

    [Fact]
    public void CoinSkinOrBackgroundWithTooLittleGoldShowsLackOfCoinsAndChangesNothing()
    {
        OpenShop(50);
        Click(Coins + "2");
        // With 50 gold neither the 100-coin skin nor the background sells: the toast shows,
        // nothing is equipped and the gold stays 50.
        Assert.Equal("lack of coins!", Text("Toast/Text"));
        Assert.True(Shown(Coins + "2/unLock"));
        Assert.Equal(1, Prefs.CurSkin);
        Frames(80);
        Click(Backgrounds + "2");
        Assert.Equal("lack of coins!", Text("Toast/Text"));
        Assert.Equal(1, Prefs.CurBGSkin);
        Assert.Equal(50, Gold);
    }

    [Fact]
    public void BuyingABackgroundShowsItAndUploadsItsNumber()
    {
        OpenShop(300);
        // Background 2 costs 300, so the purchase leaves 0 gold and the shop backdrop becomes
        // bg2_0_1.
        Assert.Equal("300", Text(Backgrounds + "2/unLock/ts"));
        Click(Backgrounds + "2");
        Assert.Equal(2, Prefs.CurBGSkin);
        Assert.Equal(0, Gold);
        Assert.Equal("Bg/bg2_0_1", ImageAt("Canvas/bg/bg1").sprite.name);
        Assert.True(ServerPrinted("server: Menu LockSkinGold {\"Skin\":2}"));
    }

    [Fact]
    public void ShopBackgroundScrollsAndWrapsAndLevelLayersKeepTheFraction()
    {
        OpenShop(0);
        Frames(149);
        // After 149 frames the shop background's offset reads −0.5.
        Assert.Equal(-0.5f, ImageAt("Background").material.mainTextureOffset.x, 2);
        Load("1");
        Find("CamRig/BG2").GetComponent<BgMove>().SetOffset(2.3f);
        // SetOffset(2.3) keeps only the fraction, 0.3.
        Assert.Equal(0.3f, Find("CamRig/BG2").GetComponent<Renderer>().material.mainTextureOffset.x, 3);
    }
}
