namespace ni.game.based
{
	/// <summary>
	/// Type of BaseObject.APPLIER; no object of the game sets one.
	/// </summary>
	public class Applier
	{
	}
}
