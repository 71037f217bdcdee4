namespace App.Editor.Events
{
	/// <summary>
	/// Fired when an action creates a new entity; CreatorEntity is the entity that ran the action.
	/// </summary>
	public class EntityAddedEvent : ni.events.AbstractEvent
	{
		public readonly App.Cheats.EntityBase myNewEntity;
		public readonly App.Cheats.EntityBase CreatorEntity;

		public EntityAddedEvent(App.Cheats.EntityBase newEntity, App.Cheats.EntityBase creatorEntity)
		{
			myNewEntity = newEntity;
			CreatorEntity = creatorEntity;
		}
	}
}
