/*
 * Event payloads for the work queue. Each class only stores its constructor arguments in public
 * fields for listeners to read. In the shown queue code, ResourcesRemovedEvent is fired when a
 * queued job's cost is spent. ResourcesAddedEvent and RefundCostEvent are fired when a cancelled
 * job's cost is refunded, and ResourcesAddedEvent is also fired when a returning worker delivers
 * resources. The other events carry worker, target and role data.
 */
using System.Collections.Generic;
using App.Cheats;
using App.Editor.Events;
using ni.ai.b3;
using ni.events;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.workqueue
{
    /***
     * Fires when work from queue is cancelled.
     */
    
    public class RefundCostEvent : AbstractEvent
    {
        /// <summary>
        /// The list reference is stored as given, so listeners see the caller's list itself, not a
        /// snapshot of it.
        /// </summary>
        public readonly List<CalcVarBase> RESOURCES;

        public RefundCostEvent(List<CalcVarBase> resources)
        {
            RESOURCES = resources;
        }
    }
    
    
    public class ResourcesAddedEvent : AbstractEvent
    {
        public List<CalcVarBase> RESOURCES;
        /// <summary>
        /// In the work queue this is the world position of the cancelled entity, or of the worker
        /// base receiving a delivery.
        /// </summary>
        public Vector3 POSITION;

        public ResourcesAddedEvent(List<CalcVarBase> resources, Vector3 position)
        {
            RESOURCES = resources;
            POSITION = position;
        }
    }

    public class ResourcesRemovedEvent : AbstractEvent
    {
        public List<CalcVarBase> RESOURCES;
        /// <summary>
        /// World position of the entity whose queued job just spent its cost.
        /// </summary>
        public Vector3 POSITION;

        public ResourcesRemovedEvent(List<CalcVarBase> resources, Vector3 position)
        {
            RESOURCES = resources;
            POSITION = position;
        }
    }

    public class WorkerArrivedEvent : AbstractEvent
    {
        public readonly Entity myTarget;
        public readonly Entity myWorker;
        public readonly Blackboard myBlackboard;

        /// <summary>
        /// The parameters come as worker then target, the reverse of the field order above.
        /// </summary>
        public WorkerArrivedEvent(Entity worker, Entity target, Blackboard blackboard)
        {
            myTarget = target;
            myWorker = worker;
            myBlackboard = blackboard;
        }
    }

    public class CantDoActionsEvent : AbstractEvent
    {
        /// <summary>
        /// The wrapped request gives listeners the entity, feature and roles of the work that could
        /// not run.
        /// </summary>
        public AddEntityToQueueEvent myAddEntityToQueueEvent;

        public CantDoActionsEvent(AddEntityToQueueEvent addEvent)
        {
            myAddEntityToQueueEvent = addEvent;
        }
    }

    public class WorkerRunningToEntity : AbstractEvent
    {
        public Str myActorRole;
        public EntityBase myTarget;

        public WorkerRunningToEntity(Str actorRole, EntityBase target)
        {
            myActorRole = actorRole;
            myTarget = target;
        }
    }
}
