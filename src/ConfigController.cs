/// <summary>
/// Plain game settings: level counts used to cycle the scenes.
/// </summary>
public class ConfigController
{
	public static ConfigController Config = new ConfigController();

	/// <summary>Main levels; past it NextLevel cycles through 21..20+CFLevel.</summary>
	public int MaxLevle = 100;
	public int CFLevel = 80;
	/// <summary>Secret levels s1..sMaxSecret; one opens every MaxSecret main levels.</summary>
	public int MaxSecret = 5;
	/// <summary>Race scenes 200..199+MaxRace.</summary>
	public int MaxRace = 10;
}
