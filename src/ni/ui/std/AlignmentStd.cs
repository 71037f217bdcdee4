namespace ni.ui.std
{
	/// <summary>
	/// Corner a screen-space panel is pinned to.
	/// </summary>
	public enum AlignmentStd
	{
		TopLeft
	}
}
