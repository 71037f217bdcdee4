using ni.events;
using ni.utils.str;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Fired when a script starts (isListeningStarted) and stops waiting for a click on an entity
	/// of a role.
	/// </summary>
	public class WaitForClickOnEntityExpressionEvent : AbstractEvent
	{
		public readonly Str role;
		public readonly bool isListeningStarted;

		public WaitForClickOnEntityExpressionEvent(Str role, bool isListeningStarted)
		{
			this.role = role;
			this.isListeningStarted = isListeningStarted;
		}
	}
}
