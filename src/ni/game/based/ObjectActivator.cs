namespace ni.game.based
{
	/// <summary>
	/// Type of PrefabObject.PrefabActivator; no prefab of the game sets one.
	/// </summary>
	public class ObjectActivator
	{
	}
}
