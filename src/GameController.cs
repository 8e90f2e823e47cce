using System.Collections.Generic;

/// <summary>
/// Run state that outlives scene loads: replay flags, the last recording and the star counters.
/// One instance for the program's life.
/// </summary>
public class GameController
{
	static GameController gameController;

	public static GameController GetGameController()
	{
		if (gameController == null)
		{
			gameController = new GameController();
		}
		return gameController;
	}

	/// <summary>Plays the stored demo run with a random skin.</summary>
	public bool isMe;
	/// <summary>The next load of the scene plays actionTimeRec back instead of a live run.</summary>
	public bool isMovie;
	/// <summary>isMovie as it was when the current run started; no gold is credited for a replay.</summary>
	public bool isGameMovie;
	/// <summary>The last live run, one frame per physics step.</summary>
	public List<PlayerMovieData> actionTimeRec = new List<PlayerMovieData>();
	/// <summary>Multiplier of every hook's reach (the magnet sets it to 5).</summary>
	public float PlayRange = 1;
	public bool IsStartMagnet;
	/// <summary>Stars in the current scene and stars picked up so far.</summary>
	public int StarsNumber, CurStarsNumber;
	/// <summary>The same two counters as they were when the run ended.</summary>
	public int LevelStarsNumber, LevelCurStarsNumber;
}
