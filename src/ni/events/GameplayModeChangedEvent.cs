using ni.utils.str;

namespace ni.events
{
	/// <summary>
	/// Fired when GameContext.SetGameplayMode switches to a registered mode.
	/// </summary>
	public class GameplayModeChangedEvent : AbstractEvent
	{
		public readonly Str modeName;

		public GameplayModeChangedEvent(Str modeName)
		{
			this.modeName = modeName;
		}
	}
}
