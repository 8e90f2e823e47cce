// Stand-in for the AppsFlyer analytics SDK, not the real one: nothing is sent, each call that
// matters prints one line.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
	}

	public static void setAppID(string id)
	{
	}

	public static void init(string key, string callbackObject)
	{
		Debug.Log("AppsFlyer: init");
	}

	/// <summary>A fixed local id; there is no device install to identify.</summary>
	public static string getAppsFlyerId()
	{
		return "local-appsflyer-id";
	}

	/// <summary>Prints "AppsFlyer: event k=v, k=v".</summary>
	public static void trackRichEvent(string eventName, Dictionary<string, string> values)
	{
		string text = values == null ? string.Empty : string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value));
		Debug.Log("AppsFlyer: " + eventName + " " + text);
	}
}

public static class AFInAppEvents
{
	public const string CURRENCY = "af_currency";
	public const string REVENUE = "af_revenue";
	public const string QUANTITY = "af_quantity";
	public const string PURCHASE = "af_purchase";
}
