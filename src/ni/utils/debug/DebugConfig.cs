using App.Cheats;

namespace ni.utils.debug
{
	/// <summary>
	/// Debug switches set from the cheat window (ShowComicsAndDialogs, EnableLogs, ...), kept with
	/// the editor settings so they persist between runs.
	/// </summary>
	public static class DebugConfig
	{
		public static bool getBool(string key, bool defaultValue)
		{
			return SettingsStorage.GetBool(key, defaultValue);
		}

		public static void setBool(string key, bool value, bool save)
		{
			SettingsStorage.SetBool(key, value, save);
		}
	}
}
