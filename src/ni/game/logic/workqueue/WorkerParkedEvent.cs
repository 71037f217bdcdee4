/*
 * Event carrying only the role of a worker, with no entity attached.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.logic.workqueue {
    public class WorkerParkedEvent : AbstractEvent {
        public Str myWorkerRole;

        public WorkerParkedEvent(Str workerRole) {
            myWorkerRole = workerRole;
        }
    }
}
