using UnityEngine;

/// <summary>
/// One recorded physics step. A class, not a struct: OverGame and WinGame scale the items of
/// actionTimeRec in place (×100) and the replay reads the same list back (÷100).
/// </summary>
[System.Serializable]
public class PlayerMovieData
{
	/// <summary>Ball position.</summary>
	public Vector3 p;
	/// <summary>Ball rotation.</summary>
	public Quaternion a;
	/// <summary>Point of the hook held in this step; (0,0) when not hanging.</summary>
	public Vector3 c;
}

/// <summary>
/// A whole recording as JsonUtility writes it: {"d":[...]}.
/// </summary>
[System.Serializable]
public class PlayerMovieDataList
{
	public PlayerMovieData[] d;
}
