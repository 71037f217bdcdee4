namespace App.Editor.Events
{
	/// <summary>
	/// Fired when an entity is destroyed.
	/// </summary>
	public class EntityDestroyedEvent : ni.events.AbstractEvent
	{
		public readonly App.Cheats.EntityBase destroyedEntity;

		public EntityDestroyedEvent(App.Cheats.EntityBase destroyedEntity)
		{
			this.destroyedEntity = destroyedEntity;
		}
	}
}
