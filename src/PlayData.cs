/// <summary>
/// A racer that can finish a level: the live Player or a ghost. CanvasScript.RaceEnd reads the
/// skin for the ranking icon and whether the racer is the local player.
/// </summary>
public interface PlayData
{
	int GetCurSkin();
	bool GetIsPlay();
}
