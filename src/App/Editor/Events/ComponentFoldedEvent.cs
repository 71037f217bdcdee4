/*
 * Event carrying the name of a component panel the user folded.
 */
namespace App.Editor.Events
{
	public class ComponentFoldedEvent : ni.events.AbstractEvent
	{
		public string ComponentName;
		public ComponentFoldedEvent(string componentName)
		: base()
		{
			this.ComponentName = componentName;
		}
	}
}
