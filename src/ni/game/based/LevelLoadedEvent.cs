using ni.events;

namespace ni.game.based
{
	/// <summary>
	/// Fired once a level has been read and added to the Main window layer.
	/// </summary>
	public class LevelLoadedEvent : AbstractEvent
	{
		public readonly LevelObject levelObject;

		public LevelLoadedEvent(LevelObject levelObject)
		{
			this.levelObject = levelObject;
		}
	}
}
