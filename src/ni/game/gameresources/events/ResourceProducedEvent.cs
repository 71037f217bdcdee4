/*
 * Event payload naming a resource, the amount produced and, optionally, the object that produced
 * it; the producer defaults to null.
 */
using ni.events;
using ni.game.based;
using ni.utils.str;

namespace ni.game.gameresources.events
{
    public class ResourceProducedEvent: AbstractEvent
    {
        public Str RESOURCE_NAME;
        public BaseObject RESOURCE_PRODUCER;
        public float AMOUNT;

        public ResourceProducedEvent(Str resourceName, float amount, BaseObject producer = null)
        {
            RESOURCE_NAME = resourceName;
            RESOURCE_PRODUCER = producer;
            AMOUNT = amount;
        }
    }
}
