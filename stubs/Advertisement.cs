// Stand-in for the game's ad service, not the real one: no ads are shown. It listens on
// EventManger, prints each ad request and treats every rewarded video as watched to the end.
using UnityEngine;

public class Advertisement
{
	static Advertisement advertisement;

	/// <summary>When set, the lose interstitial is skipped.</summary>
	public bool m_isUnlockPauseAd;

	public static Advertisement GetAdvertisement()
	{
		if (advertisement == null)
		{
			advertisement = new Advertisement();
		}
		return advertisement;
	}

	Advertisement()
	{
		EventManger.AddListener("InterstitialAdShow", args => Debug.Log("Ad: interstitial shown"));
		EventManger.AddListener("VideoAdShowUnlock", args =>
		{
			Debug.Log("Ad: rewarded video watched");
			// The reward: the System.Action the caller passed.
			foreach (object arg in args)
			{
				System.Action reward = arg as System.Action;
				if (reward != null)
				{
					reward();
					break;
				}
			}
		});
	}
}
