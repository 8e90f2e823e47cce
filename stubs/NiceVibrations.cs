// Stand-in for the MoreMountains NiceVibrations plug-in (device haptics), not the real one:
// it only records the last haptic asked for and prints nothing (taps are frequent).
namespace MoreMountains.NiceVibrations
{
	public enum HapticTypes
	{
		MediumImpact
	}

	public static class MMVibrationManager
	{
		/// <summary>The type of the last Haptic call.</summary>
		public static HapticTypes LastHaptic;

		public static void Haptic(HapticTypes type)
		{
			LastHaptic = type;
		}
	}
}
