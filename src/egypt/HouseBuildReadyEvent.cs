/*
 * Declares an event type that carries no data of its own beyond its AbstractEvent base.
 */
using ni.events;
using UnityEngine;

namespace egypt
{
    public class HouseBuildReadyEvent : AbstractEvent
    {
        public HouseBuildReadyEvent()
        {
        }
    }
}
