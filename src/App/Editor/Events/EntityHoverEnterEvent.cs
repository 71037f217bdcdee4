namespace App.Editor.Events
{
	/// <summary>
	/// The mouse entered the entity's object.
	/// </summary>
	public class EntityHoverEnterEvent : ni.events.AbstractEvent
	{
		public readonly Entity entity;

		public EntityHoverEnterEvent(Entity entity)
		{
			this.entity = entity;
		}
	}
}
