using ni.events;

namespace ScreenEvents
{
	/// <summary>
	/// Fired when the application is paused or resumed by the system.
	/// </summary>
	public class ApplicationPauseChangedEvent : AbstractEvent
	{
		public readonly bool isPaused;

		public ApplicationPauseChangedEvent(bool isPaused)
		{
			this.isPaused = isPaused;
		}
	}
}
