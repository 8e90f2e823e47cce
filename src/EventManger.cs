using System.Collections.Generic;

/// <summary>
/// Named events between the game and the services: fireOut calls every listener of that name
/// with the arguments as given.
/// </summary>
public static class EventManger
{
	static Dictionary<string, List<System.Action<object[]>>> listeners = new Dictionary<string, List<System.Action<object[]>>>();

	public static void AddListener(string eventName, System.Action<object[]> listener)
	{
		List<System.Action<object[]>> list;
		if (!listeners.TryGetValue(eventName, out list))
		{
			list = new List<System.Action<object[]>>();
			listeners.Add(eventName, list);
		}
		list.Add(listener);
	}

	/// <summary>
	/// fireOut("X", action) and fireOut("X", new object[]{action}) both hand over [action].
	/// </summary>
	public static void fireOut(string eventName, params object[] args)
	{
		List<System.Action<object[]>> list;
		if (!listeners.TryGetValue(eventName, out list))
		{
			return;
		}
		// A copy, so a listener may add listeners while this runs.
		foreach (System.Action<object[]> listener in list.ToArray())
		{
			listener(args ?? new object[0]);
		}
	}
}
