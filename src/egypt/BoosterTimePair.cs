using ni.utils.str;

namespace egypt
{
	/// <summary>
	/// A level booster (a "booster." property) and the time from which its button is enabled.
	/// </summary>
	public class BoosterTimePair
	{
		public Str boosterName;
		public long timeToEnable;
	}
}
