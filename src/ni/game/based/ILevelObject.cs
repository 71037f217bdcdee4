namespace ni.game.based
{
	/// <summary>
	/// Marks an object that is the root of a level or window scene.
	/// </summary>
	public interface ILevelObject
	{
	}
}
