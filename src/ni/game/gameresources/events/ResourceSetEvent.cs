/*
 * Event payload carrying a resource name and its new value, stored as IComparable so that both
 * integer and float values fit.
 */
using System;
using ni.events;
using ni.utils.str;

namespace ni.game.gameresources.events
{
    public class ResourceSetEvent: AbstractEvent
    {
        public Str RESOURCE_NAME;
        public IComparable AMOUNT;

        public ResourceSetEvent(Str resourceName, IComparable amount)
        {
            RESOURCE_NAME = Str.Empty;
            AMOUNT = 0;

            RESOURCE_NAME = resourceName;
            AMOUNT = amount;
        }
    }
}
