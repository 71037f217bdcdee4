/*
 * Listener signature for EventRouter.registerListener; each delivered event is cast to T first.
 */
namespace ni.events
{
	public delegate void EventCallback<T>(T evt) where T : AbstractEvent;
}
