namespace ni.game.based.ui
{
	/// <summary>
	/// Button states; 0 to 3 are also the frame indices of a button's animation.
	/// </summary>
	public enum NIButtonStates
	{
		none = -1,
		up = 0,
		hover = 1,
		down = 2,
		disabled = 3
	}
}
