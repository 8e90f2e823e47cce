using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved progress over PlayerPrefs, each value under its own key, and the game's fixed tables.
/// </summary>
public static class Prefs
{
	/// <summary>Skins 1..SkinNumber, one per trail colour.</summary>
	public static int SkinNumber = 9;
	/// <summary>From this level on a win may show an interstitial.</summary>
	public static int WinAdLevel = 3;
	/// <summary>From this level on every second loss shows an interstitial.</summary>
	public static int LoseAdLevel = 3;
	/// <summary>Gold for 1, 2 and 3 stars.</summary>
	public static int[] StarReward = { 10, 20, 30 };
	/// <summary>Gold per race place: 4 server ghosts + 5 local ghosts + the player.</summary>
	public static int[] RaceReward = { 100, 80, 60, 50, 40, 30, 20, 10, 5, 5 };

	/// <summary>
	/// Unlock condition per skin (index 0 unused): 1xxxx cleared level xxxx, 2xxxx secret level
	/// xxxx, 3xxxx rewarded video, 4xxxx coins with the price as remainder (40000 is free).
	/// </summary>
	public static int[] SkinLockCondition = { 0, 40000, 40100, 40200, 10001, 10003, 20001, 30000, 30000, 40500 };
	public static string[] SkinLockText =
	{
		"",
		"Free",
		"100 coins",
		"200 coins",
		"Clear level 1",
		"Clear level 3",
		"Clear secret level 1",
		"Watch a video",
		"Watch a video",
		"500 coins"
	};
	/// <summary>Unlock condition per background (index 0 unused), coins only.</summary>
	public static int[] BGSkinLockCondition = { 0, 40000, 40300, 40600 };
	public static string[] SkinBGLockText = { "", "Free", "300 coins", "600 coins" };
	const int BGSkinNumber = 3;

	public static int CurLevel
	{
		get { return PlayerPrefs.GetInt("CurLevel", 1); }
		set { PlayerPrefs.SetInt("CurLevel", value); }
	}
	/// <summary>The next level to play: 1 plus the levels cleared (or skipped by video).</summary>
	public static int PassLevel
	{
		get { return PlayerPrefs.GetInt("PassLevel", 1); }
		set { PlayerPrefs.SetInt("PassLevel", value); }
	}
	public static int SecretCurLevel
	{
		get { return PlayerPrefs.GetInt("SecretCurLevel", 1); }
		set { PlayerPrefs.SetInt("SecretCurLevel", value); }
	}
	public static int PassSecretLevel
	{
		get { return PlayerPrefs.GetInt("PassSecretLevel", 1); }
		set { PlayerPrefs.SetInt("PassSecretLevel", value); }
	}
	/// <summary>Race 1 is scene "200".</summary>
	public static int RaceLevel
	{
		get { return PlayerPrefs.GetInt("RaceLevel", 1); }
		set { PlayerPrefs.SetInt("RaceLevel", value); }
	}
	public static int PassRaceLevel
	{
		get { return PlayerPrefs.GetInt("PassRaceLevel", 1); }
		set { PlayerPrefs.SetInt("PassRaceLevel", value); }
	}
	public static int CurSkin
	{
		get { return PlayerPrefs.GetInt("CurSkin", 1); }
		set { PlayerPrefs.SetInt("CurSkin", value); }
	}
	public static int CurBGSkin
	{
		get { return PlayerPrefs.GetInt("CurBGSkin", 1); }
		set { PlayerPrefs.SetInt("CurBGSkin", value); }
	}
	/// <summary>Losses since the last lose interstitial.</summary>
	public static int OverNumber
	{
		get { return PlayerPrefs.GetInt("OverNumber", 0); }
		set { PlayerPrefs.SetInt("OverNumber", value); }
	}
	public static int RemoveAd
	{
		get { return PlayerPrefs.GetInt("RemoveAd", 0); }
		set { PlayerPrefs.SetInt("RemoveAd", value); }
	}

	/// <summary>
	/// Stores "1" under the level's scene name, the key CanvasScript.LevelButtonClicked reads.
	/// </summary>
	public static void SetLevelPass(int n)
	{
		PlayerPrefs.SetString(n.ToString(), "1");
	}
	public static int GetLevelPass(int n)
	{
		return PlayerPrefs.GetString(n.ToString(), string.Empty) == "1" ? 1 : 0;
	}
	/// <summary>Secret level passes, under "s" + n.</summary>
	public static void SetSecretLevelPass(int n)
	{
		PlayerPrefs.SetString("s" + n, "1");
	}
	public static int GetSecretLevelPass(int n)
	{
		return PlayerPrefs.GetString("s" + n, string.Empty) == "1" ? 1 : 0;
	}

	/// <summary>
	/// A fresh table of skins 1..SkinNumber in order: 1 owned, 0 locked. Skin 1 is always owned.
	/// </summary>
	public static Dictionary<int, int> GetSkinLock()
	{
		Dictionary<int, int> skinLock = new Dictionary<int, int>();
		for (int i = 1; i <= SkinNumber; i++)
		{
			skinLock.Add(i, i == 1 ? 1 : PlayerPrefs.GetInt("SkinLock" + i, 0));
		}
		return skinLock;
	}
	public static void SetSkinLock(int n)
	{
		PlayerPrefs.SetInt("SkinLock" + n, 1);
	}

	/// <summary>
	/// A fresh table of backgrounds 1..3 in order: 1 owned, 0 locked. Background 1 is always owned.
	/// </summary>
	public static Dictionary<int, int> GetBGSkinLock()
	{
		Dictionary<int, int> skinLock = new Dictionary<int, int>();
		for (int i = 1; i <= BGSkinNumber; i++)
		{
			skinLock.Add(i, i == 1 ? 1 : PlayerPrefs.GetInt("BGSkinLock" + i, 0));
		}
		return skinLock;
	}
	public static void SetBGSkinLock(int n)
	{
		PlayerPrefs.SetInt("BGSkinLock" + n, 1);
	}
}
