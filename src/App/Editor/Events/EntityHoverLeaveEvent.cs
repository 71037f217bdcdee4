namespace App.Editor.Events
{
	/// <summary>
	/// The mouse left the entity's object.
	/// </summary>
	public class EntityHoverLeaveEvent : ni.events.AbstractEvent
	{
		public readonly Entity entity;

		public EntityHoverLeaveEvent(Entity entity)
		{
			this.entity = entity;
		}
	}
}
