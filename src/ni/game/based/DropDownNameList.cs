namespace ni.game.based
{
	/// <summary>
	/// A name picked from the values registered under one key (GameContext.AddKeyedValue), such
	/// as the skin or animator names an editor offers for a field.
	/// </summary>
	public class DropDownNameList
	{
		/// <summary>
		/// The key whose registered values may be picked.
		/// </summary>
		public readonly string EnumName;

		public string Value { get; set; } = string.Empty;

		public DropDownNameList(string enumName)
		{
			EnumName = enumName;
		}
	}
}
