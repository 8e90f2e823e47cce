using UnityEngine;

/// <summary>
/// The player's gold, kept in PlayerPrefs.
/// </summary>
public static class CurrencyController
{
	const string GoldKey = "Gold";

	public static int Gold
	{
		get { return PlayerPrefs.GetInt(GoldKey, 0); }
	}

	public static void CreditGold(int amount)
	{
		PlayerPrefs.SetInt(GoldKey, Gold + amount);
	}

	/// <summary>
	/// Takes amount from the balance; false and no change when the gold is short.
	/// </summary>
	public static bool DebitGold(int amount)
	{
		if (Gold < amount)
		{
			return false;
		}
		PlayerPrefs.SetInt(GoldKey, Gold - amount);
		return true;
	}
}
