/*
 * Role-tagged notices from the work queue: a worker joined or left the free sets, or the role's
 * at-base head count changed.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.logic.workqueue
{
    public class WorkerFreeEvent : AbstractEvent
    {
        public Str ROLE;

        public WorkerFreeEvent(Str role)
        {
            ROLE = role;
        }
    }

    public class WorkerBusyEvent : AbstractEvent
    {
        public Str ROLE;

        public WorkerBusyEvent(Str role)
        {
            ROLE = role;
        }
    }

    public class WorkersAmountAtBaseChangedEvent : AbstractEvent
    {
        public Str ROLE;
        /// <summary>
        /// The role's new at-base count after the change, not a delta.
        /// </summary>
        public int AMOUNT;

        public WorkersAmountAtBaseChangedEvent(Str role, int amount)
        {
            ROLE = role;
            AMOUNT = amount;
        }
    }
}
