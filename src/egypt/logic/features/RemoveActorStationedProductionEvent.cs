/*
 * Event naming an entity whose stationed production should lose one worker;
 * StationedProductionFeature reacts only when the entity is the one it bound.
 */
using App.Editor.Events;
using ni.events;



namespace egypt.logic.features
{
    public class RemoveActorStationedProductionEvent : AbstractEvent
    {
        public Entity myEntity;

        public RemoveActorStationedProductionEvent(Entity entity)
        {
            myEntity = entity;
        }
    }
}
