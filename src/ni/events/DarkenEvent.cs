namespace ni.events
{
	/// <summary>
	/// Fired when the scene is darkened or brought back.
	/// </summary>
	public class DarkenEvent : AbstractEvent
	{
		public readonly bool isDarken;

		public DarkenEvent(bool isDarken)
		{
			this.isDarken = isDarken;
		}
	}
}
