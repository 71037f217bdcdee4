using ni.events;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Fired when a script starts (isListeningStarted) and stops waiting for an action.
	/// </summary>
	public class WaitForActionExpressionEvent : AbstractEvent
	{
		public readonly string action;
		public readonly bool isListeningStarted;

		public WaitForActionExpressionEvent(string action, bool isListeningStarted)
		{
			this.action = action;
			this.isListeningStarted = isListeningStarted;
		}
	}
}
