/*
 * Event holding the entity that work is about to begin on. Instances order by creation through a
 * counter private to this class, but two events for the same entity compare as equal.
 */
using App.Cheats;
using ni.events;

namespace ni.game.logic.workqueue {
    public class BeforeWorkOnItemEvent : AbstractEvent, System.IComparable{

        private static int __system_indexer = 0;
        public readonly int __system_index;

        public readonly EntityBase myEntity;


        public BeforeWorkOnItemEvent(EntityBase entity) {
            __system_index = __system_indexer++;
            myEntity = entity;
        }

        public int CompareTo(object obj) {
            BeforeWorkOnItemEvent evt = (BeforeWorkOnItemEvent)obj;

            if(myEntity == evt.myEntity)
                return 0;

            return __system_index - evt.__system_index;
        }
    }
}
