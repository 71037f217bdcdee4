using ni.events;

namespace ni.game.based
{
	/// <summary>
	/// Fired after a level object is created and before it reads its file.
	/// </summary>
	public class LevelPreLoadEvent : AbstractEvent
	{
	}
}
