/*
 * An event with no payload, fired after a mesh animator sequence change.
 */
using ni.events;

namespace App
{
    namespace Editor
	{
        namespace Events
        {
            public class SequenceChangedEvent:AbstractEvent
            {
                public SequenceChangedEvent(){}
            }
        }
    }
}
