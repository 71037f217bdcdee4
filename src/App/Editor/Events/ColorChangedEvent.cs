namespace App.Editor.Events
{
	/// <summary>
	/// Fired with no payload after the editor changes an animator's colour.
	/// </summary>
	public class ColorChangedEvent : ni.events.AbstractEvent
	{
	}
}
