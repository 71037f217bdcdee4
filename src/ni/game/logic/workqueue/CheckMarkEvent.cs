/*
 * Event data naming a target entity, with flags for whether it was added and whether it was
 * canceled; canceled defaults to false.
 */
using App.Editor.Events;
using ni.events;

namespace ni.game.logic.workqueue {
    public class CheckMarkEvent : AbstractEvent {
        public readonly Entity targetEntity;
        public readonly bool isAdded;
        public readonly bool isCanceled;

        public CheckMarkEvent(Entity targetEntity, bool isAdded, bool isCanceled = false) {
            this.isAdded = isAdded;
            this.targetEntity = targetEntity;
            this.isCanceled = isCanceled;
        }
    }
}
