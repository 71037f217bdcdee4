namespace ni.game.based.text
{
	/// <summary>
	/// Horizontal alignment of a text object's lines.
	/// </summary>
	public enum NITextAlignmentOptions
	{
		Left,
		Center,
		Right
	}
}
