/*
 * Event carrying the name of a component panel the user unfolded.
 */
namespace App.Editor.Events
{
	public class ComponentUnfoldedEvent : ni.events.AbstractEvent
	{
		public string ComponentName;
		public ComponentUnfoldedEvent(string componentName)
		: base()
		{
			this.ComponentName = componentName;
		}
	}
}
