using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Talks to the game server over HTTP: uploads events and finished runs, and fetches stored runs
/// for the ghosts. Kept across scenes. Every reply reaches its callback on the main thread; a
/// failed request (or no serverUrl) gives "".
/// </summary>
public class UrlController : MonoBehaviour
{
	public static UrlController instance;

	/// <summary>Base address of the game server, e.g. http://127.0.0.1:5000; set by the start.</summary>
	public string serverUrl = string.Empty;

	static readonly HttpClient client = new HttpClient() { Timeout = System.TimeSpan.FromSeconds(10) };

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Posts one analytics event {category, action, data} to /event.
	/// </summary>
	public void UploadGameMove(string category, string action, Dictionary<string, object> data, System.Action<string> callback = null)
	{
		string body = JsonSerializer.Serialize(new Dictionary<string, object>
		{
			{ "category", category },
			{ "action", action },
			{ "data", data },
		});
		StartCoroutine(Wait(Post("/event", body), callback));
	}

	/// <summary>
	/// Posts a finished run {level, win, time, star, rec} to /run; win is 1 for a clear, 0 for a loss.
	/// </summary>
	public void SetLevelData(int win, string level, float time, int star, string rec)
	{
		string body = JsonSerializer.Serialize(new Dictionary<string, object>
		{
			{ "level", level },
			{ "win", win },
			{ "time", time },
			{ "star", star },
			{ "rec", rec },
		});
		StartCoroutine(Wait(Post("/run", body), null));
	}

	/// <summary>
	/// Fetches the recording of a stored run of level; index counts from 1 (the first run).
	/// </summary>
	public void LoadLevelData(string level, int index, System.Action<string> callback)
	{
		StartCoroutine(Wait(Get(level, index - 1, 0), callback));
	}

	/// <summary>
	/// Fetches the recording of a winning run of level; index counts from 0 (the first winning run).
	/// </summary>
	public void LoadRaceReplay(string level, int index, System.Action<string> callback)
	{
		StartCoroutine(Wait(Get(level, index, 1), callback));
	}

	IEnumerator Wait(Task<string> task, System.Action<string> callback)
	{
		while (!task.IsCompleted)
			yield return null;
		callback?.Invoke(task.IsCompletedSuccessfully ? task.Result : string.Empty);
	}

	Task<string> Post(string path, string json)
	{
		if (string.IsNullOrEmpty(serverUrl))
			return Task.FromResult(string.Empty);
		return Send(() => client.PostAsync(serverUrl + path, new StringContent(json, Encoding.UTF8, "application/json")));
	}

	Task<string> Get(string level, int index, int win)
	{
		if (string.IsNullOrEmpty(serverUrl))
			return Task.FromResult(string.Empty);
		string url = string.Format("{0}/run?level={1}&index={2}&win={3}", serverUrl, System.Uri.EscapeDataString(level), index, win);
		return Send(() => client.GetAsync(url));
	}

	/// <summary>
	/// The reply body, or "" when the request fails or the server answers with an error.
	/// </summary>
	static async Task<string> Send(System.Func<Task<HttpResponseMessage>> request)
	{
		try
		{
			using (HttpResponseMessage response = await request())
			{
				if (!response.IsSuccessStatusCode)
					return string.Empty;
				return await response.Content.ReadAsStringAsync();
			}
		}
		catch (System.Exception)
		{
			// Runs off the main thread, so nothing is logged here.
			return string.Empty;
		}
	}
}
