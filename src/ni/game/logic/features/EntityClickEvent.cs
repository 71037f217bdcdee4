/*
 * Event raised with the clicked entity, which stays fixed after construction.
 */
using App.Editor.Events;
using ni.events;

namespace ni.game.logic.features;

public class EntityClickEvent : AbstractEvent
{
	public readonly Entity myEntity;

	public EntityClickEvent(Entity entity)
	{
		myEntity = entity;
	}
}
