using ni.events;

namespace ScreenEvents
{
	/// <summary>
	/// Fired when gameplay is paused or resumed; listeners read the pause state from ClickBlocker.
	/// </summary>
	public class GameplayPauseEvent : AbstractEvent
	{
	}
}
