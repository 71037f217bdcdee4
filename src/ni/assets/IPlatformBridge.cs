using App.Cheats;
using ni.utils.str;

namespace ni.assets
{
	/// <summary>
	/// What the game asks of the platform it runs on: the locale, its texts and its resource
	/// container.
	/// </summary>
	public interface IPlatformBridge
	{
		void SetLocale(Str locale);

		/// <summary>
		/// The text with each %KEY% of the locale's table replaced; unknown keys stay as written.
		/// </summary>
		string Localize(string text);

		string Localize(Str text);

		/// <summary>
		/// The resource cache of the current locale; null before SetLocale.
		/// </summary>
		ResourceBucket getCurrentResourceContainer();
	}
}
