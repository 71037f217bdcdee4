namespace ni.events
{
	/// <summary>
	/// Asks the outer borders to refresh their visibility; listeners read the state themselves.
	/// </summary>
	public class BordersRefreshEvent : AbstractEvent
	{
	}
}
