using System.IO;
using UnityEngine;

/// <summary>
/// Reads and writes recordings: files in the Recordings folder under persistentDataPath, and
/// replies from the game server.
/// </summary>
public class UserData
{
	static UserData manager;

	public static UserData GetManager()
	{
		if (manager == null)
		{
			manager = new UserData();
		}
		return manager;
	}

	string RecordingsFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "Recordings"); }
	}

	/// <summary>
	/// The recording stored in fileName, or an empty list (d of length 0) when there is none.
	/// </summary>
	public PlayerMovieDataList GetRecJson(string fileName)
	{
		string path = Path.Combine(RecordingsFolder, fileName);
		if (File.Exists(path))
		{
			PlayerMovieDataList data = Parse(File.ReadAllText(path));
			if (data != null)
			{
				return data;
			}
			Debug.Log("UserData: not a recording: " + path);
		}
		return Empty();
	}

	/// <summary>
	/// Writes json to name + ".json" in the recordings folder.
	/// </summary>
	public void SaveRecJson(string name, string json)
	{
		Directory.CreateDirectory(RecordingsFolder);
		File.WriteAllText(Path.Combine(RecordingsFolder, name + ".json"), json);
	}

	/// <summary>
	/// The recording in a server reply: an empty list for an empty reply, null when the text is
	/// not a recording.
	/// </summary>
	public PlayerMovieDataList GetRecJsonFromUrl(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Empty();
		}
		return Parse(text);
	}

	static PlayerMovieDataList Parse(string text)
	{
		try
		{
			PlayerMovieDataList data = JsonUtility.FromJson<PlayerMovieDataList>(text);
			if (data == null || data.d == null)
			{
				return null;
			}
			return data;
		}
		catch (System.Exception)
		{
			return null;
		}
	}

	static PlayerMovieDataList Empty()
	{
		PlayerMovieDataList data = new PlayerMovieDataList();
		data.d = new PlayerMovieData[0];
		return data;
	}
}
