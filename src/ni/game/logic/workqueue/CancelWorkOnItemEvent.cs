/*
 * Event carrying an entity and the work request it belongs to. Instances order by creation through
 * this class's own counter, and two events for the same entity compare as equal, e.g. for ordering
 * or de-duplication.
 */
using App.Cheats;
using ni.events;

namespace ni.game.logic.workqueue {
    public class CancelWorkOnItemEvent : AbstractEvent, System.IComparable{
        private static int __system_indexer = 0;
        public readonly int __system_index;

        public readonly EntityBase myEntity;
        public AddEntityToQueueEvent myWorkRequest;

        public CancelWorkOnItemEvent(EntityBase entity, AddEntityToQueueEvent workRequest) {
            __system_index = __system_indexer++;
            myEntity = entity;
            myWorkRequest = workRequest;
        }

        public int CompareTo(object obj) {
            CancelWorkOnItemEvent evt = (CancelWorkOnItemEvent)obj;
            
            if(myEntity == evt.myEntity)
                return 0;

            return __system_index - evt.__system_index;
        }
    }
}
