namespace ni.game.based
{
	/// <summary>
	/// Marks an object that takes part in the display tree of windows and levels.
	/// </summary>
	public interface IDisplayElement
	{
	}
}
