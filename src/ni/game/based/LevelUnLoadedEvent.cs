using ni.events;

namespace ni.game.based
{
	/// <summary>
	/// Fired before the current level's scenes are unloaded.
	/// </summary>
	public class LevelUnLoadedEvent : AbstractEvent
	{
	}
}
