namespace ni.events
{
	/// <summary>
	/// Base of every event sent through the EventRouter; listeners register for the concrete type.
	/// </summary>
	public abstract class AbstractEvent
	{
	}
}
