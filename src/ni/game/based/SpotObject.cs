using App.Editor.Events;

namespace ni.game.based
{
	/// <summary>
	/// The entity of a level's path spot: it carries the spot's TransformComponent and SpotHolder,
	/// and the level keeps one per spot for its path graph.
	/// </summary>
	public class SpotObject : Entity
	{
	}
}
