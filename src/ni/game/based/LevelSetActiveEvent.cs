using ni.events;

namespace ni.game.based
{
	/// <summary>
	/// Fired when a level object is activated or deactivated.
	/// </summary>
	public class LevelSetActiveEvent : AbstractEvent
	{
		public readonly LevelObject levelObject;
		public readonly bool isActive;

		public LevelSetActiveEvent(LevelObject levelObject, bool isActive)
		{
			this.levelObject = levelObject;
			this.isActive = isActive;
		}
	}
}
