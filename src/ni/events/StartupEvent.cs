using App.Jobs;

namespace ni.events
{
	/// <summary>
	/// Fired once the application has started.
	/// </summary>
	public class StartupEvent : AbstractEvent
	{
		public static IListenerHolder AddListener(EventCallback<StartupEvent> listener)
		{
			return GameContext.Events.registerListener(listener);
		}
	}
}
