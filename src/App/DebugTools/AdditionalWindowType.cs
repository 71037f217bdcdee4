namespace App.DebugTools
{
	/// <summary>
	/// Which side window the level editor's main panel shows; kept in SettingsStorage as an int
	/// under LastAdditionalWindowType.
	/// </summary>
	public enum AdditionalWindowType
	{
		None,
		Properties,
		Layers,
		Globals
	}
}
