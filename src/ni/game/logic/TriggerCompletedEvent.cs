/*
 * Event carrying a finished trigger action's name and an optional untyped parameter.
 */
using ni.events;

namespace ni.game.logic
{
	public class TriggerCompletedEvent : AbstractEvent
	{
		public string TRIGGER_ACTION;
		public object myParameter;
		
		public TriggerCompletedEvent(string triggerAction, object parameter = null)
		{
			TRIGGER_ACTION = triggerAction;
			myParameter = parameter;
		}
	}
}
