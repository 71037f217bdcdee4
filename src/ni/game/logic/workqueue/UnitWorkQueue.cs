/*
 * Keeps, per worker role, a priority queue of work requests and the bookkeeping of which workers
 * are at base, out of base, free, or waiting to be removed, all in static maps shared across the
 * level. Requests come in through the AddEntityToQueueEvent listener, are filtered, and are placed
 * in the queue of every role they need. Actor work also gets a check mark and spends its cost. A
 * worker takes work through acceptWork, which tries only the head of its role's queue, and
 * parkWorkerAtBase puts it back into the at-base and free sets. Cancelling a marked job refunds
 * its cost and re-enables its dots, and level unload clears the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Serialization.Values;
using ni.ai.b3;
using ni.animation.mesh;
using ni.utils;
using ni.utils.math;
using UnityEngine;
using App.Editor.Events;
using App.Cheats;
using App.Jobs;
using Effects;
using Modifiers;
using ni.events;
using ni.serialization;
using ni.utils.str;
using ni.algo.graph;
using Alignments;
using ni.game.logic.features;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.spots;
using ni.game.based;
using ni.utils.calc;

namespace ni.game.logic.workqueue
{
    public static partial class UnitWorkQueue
    {
        /// <summary>
        /// Maps a queued entity to the check-mark entity shown over it; entries exist only for
        /// requests that went through addCheckMark.
        /// </summary>
        private static readonly LookupMap<Entity, Entity> mapCheckMarks = new LookupMap<Entity, Entity>();

        /// <summary>
        /// Filled together with mapCheckMarks. It lets _tryAddToQueue treat a repeated request for
        /// an entity as already queued, and lets tryCancelWorkOnItem(Entity) find the job to
        /// cancel.
        /// </summary>
        private static readonly LookupMap<Entity, AddEntityToQueueEvent> mapJobs = new LookupMap<Entity, AddEntityToQueueEvent>();

        //worker acceptors per role where work may be done
        private static readonly LookupMap<Str, List<WorkerBaseFeature>> myWorkerAcceptors = new LookupMap<Str, List<WorkerBaseFeature>>();

        /// <summary>
        /// One priority queue per role. A request needing several roles is added to each of them,
        /// so one event object can sit in several queues at once.
        /// </summary>
        private static readonly LookupMap<Str, PriorityQueue> myWorkQueue = new LookupMap<Str, PriorityQueue>();

        /// <summary>
        /// Removals asked for while no worker of the role was at base; parkWorkerAtBase spends one
        /// per returning worker, destroying that worker instead of parking it.
        /// </summary>
        private static readonly LookupMap<Str, int> myWorkersRemove = new LookupMap<Str, int>();
        /// <summary>
        /// Presence sets: decWorker moves a parked worker from at-base to out-of-base, and
        /// incWorker moves it back.
        /// </summary>
        private static readonly LookupMap<Str, HashSet<Entity>> myWorkersAtBase = new LookupMap<Str, HashSet<Entity>>();
        private static readonly LookupMap<Str, HashSet<Entity>> myWorkersOutOfBase = new LookupMap<Str, HashSet<Entity>>();
        /// <summary>
        /// Free sets are tracked apart from presence, so a worker is at or out of base and,
        /// independently, free or busy.
        /// </summary>
        private static readonly LookupMap<Str, HashSet<Entity>> myFreeWorkersAtBase = new LookupMap<Str, HashSet<Entity>>();
        private static readonly LookupMap<Str, HashSet<Entity>> myFreeWorkersOutOfBase = new LookupMap<Str, HashSet<Entity>>();

        public delegate void WorkerAcceptor();

        /// <summary>
        /// Changed only through lockWorkers and unlockWorkers and read through
        /// getWorkersLockedCount.
        /// </summary>
        private static readonly LookupMap<Str, int> myWorkersLockedCount = new LookupMap<Str, int>();

        /// <summary>
        /// Shared scratch buffer for dot lookups in cancelWorkOnItem; it is cleared before each use
        /// and must not be kept across calls.
        /// </summary>
        private static readonly ActionList<Dot> myDotsResult = new ActionList<Dot>(8);

        private static readonly Str str_arrowapply = Str.create("arrowapply");

        /// <summary>
        /// Runs before the first use of any static member, wiring the queue to trigger,
        /// level-unload, add and cancel events.
        /// </summary>
        static UnitWorkQueue()
        {
            GameContext.Events.registerListener<TriggerCompletedEvent>(onTriggerCompleted);
            GameContext.Events.registerListener<LevelUnLoadedEvent>(onLevelUnloaded);

            GameContext.Events.registerListener<AddEntityToQueueEvent>(tryAddToQueue);
            GameContext.Events.registerListener<CancelWorkOnItemEvent>(tryCancelWorkOnItem);
        }

        /// <summary>
        /// Calling this empty method touches the class, which makes the runtime run the static
        /// constructor and so register the listeners.
        /// </summary>
        public static void init()
        {
        }

        /// <summary>
        /// Once the level is won no queued work is handed out any more.
        /// </summary>
        private static void onTriggerCompleted(TriggerCompletedEvent evt)
        {
            if (evt.TRIGGER_ACTION == "levelCompleted")
            {
                // Only the queues are dropped; worker sets, check marks and mapJobs remain until
                // the level unloads.
                myWorkQueue.Clear();
            }
        }

        private static void onLevelUnloaded(LevelUnLoadedEvent evt)
        {
            clearQueue();
        }

        /// <summary>
        /// The four set getters create an empty set the first time a role is asked for, so callers
        /// never see null and an unknown role counts as zero.
        /// </summary>
        private static HashSet<Entity> getFreeWorkersAtBaseSet(Str role)
        {
            HashSet<Entity> result = myFreeWorkersAtBase.Get(role);
            if(result == null)
            {
                result = new HashSet<Entity>();
                myFreeWorkersAtBase.Put(role, result);
            }

            return result;
        }

        private static HashSet<Entity> getFreeWorkersOutOfBaseSet(Str role)
        {
            HashSet<Entity> result = myFreeWorkersOutOfBase.Get(role);
            if(result == null)
            {
                result = new HashSet<Entity>();
                myFreeWorkersOutOfBase.Put(role, result);
            }

            return result;
        }

        private static HashSet<Entity> getWorkersAtBaseSet(Str role)
        {
            HashSet<Entity> result = myWorkersAtBase.Get(role);
            if(result == null)
            {
                result = new HashSet<Entity>();
                myWorkersAtBase.Put(role, result);
            }

            return result;
        }

        public static HashSet<Entity> getWorkersOutOfBaseSet(Str role)
        {
            HashSet<Entity> result = myWorkersOutOfBase.Get(role);
            if(result == null)
            {
                result = new HashSet<Entity>();
                myWorkersOutOfBase.Put(role, result);
            }

            return result;
        }


        public static bool canGetWork(Str role, Entity worker)
        {
            // A worker already out of base may always take work. A worker at base may take work
            // only when no free worker of the role is waiting out of base.
            HashSet<Entity> workersOut = getWorkersOutOfBaseSet(role);
            if(workersOut.Contains(worker))
            {
                return true;
            }
            HashSet<Entity> freeAtBase = getFreeWorkersOutOfBaseSet(role);
            return freeAtBase.Count == 0;
        }

        /// <summary>
        /// Spawns count workers, each placed at the first registered base's dot, parked, and
        /// started on the idle behaviour tree. The loop stops at the first entity that cannot be
        /// created, so fewer than count may appear.
        /// </summary>
        public static void registerWorkersAmount(Str role, int count)
        {
            for(int i = 0; i < count; i++)
            {
                Entity worker = GameContext.ObjectDescriptors.createAndBindEntity(role, true);
                if(worker != null)
                {
                    TransformComponent displayObjectComponent = worker.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                    // Hidden at spawn; parkWorkerAtBase later decides whether the mesh stays
                    // hidden.
                    displayObjectComponent.getBaseObject().setActive(false);
                    List<WorkerBaseFeature> workerBases = getWorkerBases(role);
                    if(workerBases != null && workerBases.Count > 0)
                    {
                        WorkerBaseFeature workerBaseFeature = workerBases[0];
                        UnitsManager.placeEntityAtDot(worker, Str.create(workerBaseFeature.myDot),
                            workerBaseFeature.myWorkerBaseEntity);
                        displayObjectComponent.applyTransform();
                    }

                    // The first park records the spawn pose and adds the worker to the at-base and
                    // free sets.
                    parkWorkerAtBase(worker);
                    BlackboardComponent actorComponent = worker.GetComponent<BlackboardComponent>(BlackboardComponent.TypeId);
                    actorComponent.blackboard.setRootTask(AIEngine.getBTree(SystemStrings.str_idle));
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// parkWorkerAtBase restores these three values every later time the worker returns, so the
        /// worker reappears in the pose it had at its first park.
        /// </summary>
        public static void storeInitialCameraAndPosition(WorkDataComponent blackboardComponent, int cameraIndex,
            Vector3 position, int sequenceIndex)
        {
            blackboardComponent.data.Put(SystemStrings.str_workerParkedCamera, cameraIndex);
            blackboardComponent.data.Put(SystemStrings.str_workerParkedPosition, position);
            blackboardComponent.data.Put(SystemStrings.str_workerParkedSequence, sequenceIndex);
        }

        public static void parkWorkerAtBase(Entity worker)
        {
            WorkComponent entityPath = worker.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
            WorkDataComponent blackboard = worker.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            // Set before anything else, so decWorker will move this worker out of the at-base set
            // when it next leaves.
            blackboard.data.Put(SystemStrings.str_worker_parked, true);
            CompassDirection cameraIndexComponent = worker.GetComponent<CompassDirection>(CompassDirection.TypeIndex);
            TransformComponent other = worker.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            FeatureCallbacks entityProperties = worker.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            // Without feature callbacks the role cannot be read, so the worker is flagged parked
            // but joins no set.
            if(entityProperties == null)
            {
                return;
            }

            Str workerRole = entityProperties.descriptor.getRole();
            MeshAnimator meshAnimator = worker.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex).meshAnimator;
            // The first park stores direction, position and animation sequence. Later parks
            // restore direction, x, y and sequence from those stored values, leaving z as it is.
            if(blackboard.data.ContainsKey(SystemStrings.str_workerParkedCamera))
            {
                cameraIndexComponent.SetDirection((int) blackboard.data.Get(SystemStrings.str_workerParkedCamera));
                Vector3 position =
                    (Vector3) blackboard.data.Get(SystemStrings.str_workerParkedPosition);
                other.x = position.x;
                other.y = position.y;
                meshAnimator.setSequence((int) blackboard.data.Get(SystemStrings.str_workerParkedSequence));
            }
            else
            {
                storeInitialCameraAndPosition(blackboard, cameraIndexComponent.GetDirection(), other.getPosition(),
                    meshAnimator.getCurrentSequenceIndex());
            }

            // Resources are delivered only for a request that was not skipped and whose result for
            // this role is the bag result. The feature stored under returnedToBase then runs its
            // actions, and a non-empty changeVariables list is announced at the base position.
            if(entityPath.workRequest != null && !entityPath.myIsSkipped &&
               entityPath.workRequest.getActorData(workerRole).myResult == SystemStrings.str_bagResult)
            {
                FeatureBase feature =
                    blackboard.data.Get(SystemStrings.str_returnedToBase) as FeatureBase;
                if(feature != null)
                {
                    feature.doActions(worker);
                    ChangeVariablesAction chaAct =
                        feature.getActionByType(SystemStrings.str_changeVariables) as ChangeVariablesAction;
                    if(chaAct != null)
                    {
                        List<CalcVarBase> variables = chaAct.myVariables;
                        if(variables.Count > 0)
                        {
                            GameContext.SceneRouter.playSound("resource_get_"+NIMathUtils.randomNormal(1, 4), false, 8);
                            GameContext.Events.fireEvent(new ResourcesAddedEvent(variables, entityPath.workerBase.myWorkerBaseEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject().transform.position));
                        }
                    }

                    // Removed so the same delivery is not paid again on the next park.
                    blackboard.data.Remove(SystemStrings.str_returnedToBase);
                }
            }

            entityPath.returnToBase_workerArrived();
            FeatureCallbacks newEntityProperties = worker.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            Str role = newEntityProperties.descriptor.getRole();
            // A pending removal wins over parking: the worker leaves both out-of-base sets, is
            // destroyed, and the counter drops by one, e.g. 2 pending becomes 1.
            int leaveRequestCount = getWorkersToRemove(role);
            if(leaveRequestCount > 0)
            {
                getWorkersOutOfBaseSet(role).Remove(worker);
                getFreeWorkersOutOfBaseSet(role).Remove(worker);
                removeWorker(worker);
                setWorkersToRemove(role, leaveRequestCount - 1);
            }
            else
            {
                // After this call the worker is in the at-base set and free at base, and the new
                // count has been announced.
                incWorker(newEntityProperties.descriptor.getRole(), worker);
                WorkerBaseFeature workerBaseFeature = newEntityProperties.descriptor.getFeature(SystemStrings.str_workerBase) as WorkerBaseFeature;
                // The mesh stays visible only for self-based workers not flagged invisible at
                // base; every other worker, including one whose role has no workerBase feature, is
                // hidden.
                if(workerBaseFeature == null || !workerBaseFeature.mySelfBased || workerBaseFeature.myInvisibleAtBase)
                {
                    meshAnimator.setActive(false);
                }

                GameContext.Events.fireEvent(new WorkerParkedEvent(role));
            }
        }

        /// <summary>
        /// The free set chosen depends only on membership in the out-of-base set, so call order
        /// matters: incWorker removes the worker from out-of-base first, which makes it free at
        /// base.
        /// </summary>
        public static void freeWorker(Str role, Entity worker)
        {
            HashSet<Entity> workersOut = getWorkersOutOfBaseSet(role);
            if(workersOut.Contains(worker))
            {
                getFreeWorkersOutOfBaseSet(role).Add(worker);
            }
            else
            {
                getFreeWorkersAtBaseSet(role).Add(worker);
            }

            GameContext.Events.fireEvent(new WorkerFreeEvent(role));
        }

        /// <summary>
        /// Drops the worker from both free sets wherever it stands; the presence sets are left
        /// alone.
        /// </summary>
        public static void busyWorker(Str role, Entity worker)
        {
            getFreeWorkersAtBaseSet(role).Remove(worker);
            getFreeWorkersOutOfBaseSet(role).Remove(worker);
            GameContext.Events.fireEvent(new WorkerBusyEvent(role));
        }

        /// <summary>
        /// Adds count to the stored counter; unlockWorkers with the same count brings it back to
        /// its earlier value.
        /// </summary>
        public static void lockWorkers(Str role, int count = 1)
        {
            myWorkersLockedCount.Put(role, myWorkersLockedCount.Get(role) + count);
        }

        public static void unlockWorkers(Str role, int count = 1)
        {
            myWorkersLockedCount.Put(role, myWorkersLockedCount.Get(role) - count);
        }

        /// <summary>
        /// Sum of both free sets; acceptActorWork compares it with the slots a request still needs.
        /// </summary>
        public static int getFreeWorkersCount(Str role)
        {
            HashSet<Entity> freeAtBase = getFreeWorkersAtBaseSet(role);
            HashSet<Entity> freeOutOfBase = getFreeWorkersOutOfBaseSet(role);
            return freeAtBase.Count + freeOutOfBase.Count;
        }
        public static int getTotalWorkersCount(Str role)
        {
            return getWorkersAtBaseCount(role) + getWorkersOutOfBaseCount(role);
        }

        public static void incWorker(Str workerRole, Entity worker)
        {
            getWorkersAtBaseSet(workerRole).Add(worker);
            getWorkersOutOfBaseSet(workerRole).Remove(worker);
            freeWorker(workerRole, worker);
            GameContext.Events.fireEvent(
                new WorkersAmountAtBaseChangedEvent(workerRole, getWorkersAtBaseCount(workerRole)));
        }

        /// <summary>
        /// Acts only on a worker flagged parked and clears the flag, so a repeat call before the
        /// next park leaves the sets unchanged; the count event fires either way.
        /// </summary>
        public static void decWorker(Str workerRole, Entity worker)
        {
            WorkDataComponent blackboard = worker.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            if(blackboard.data.ContainsKey(SystemStrings.str_worker_parked))
            {
                getWorkersAtBaseSet(workerRole).Remove(worker);
                getWorkersOutOfBaseSet(workerRole).Add(worker);
                blackboard.data.Remove(SystemStrings.str_worker_parked);
            }

            GameContext.Events.fireEvent(
                new WorkersAmountAtBaseChangedEvent(workerRole, getWorkersAtBaseCount(workerRole)));
        }

        public static int getWorkersAtBaseCount(Str role)
        {
            return getWorkersAtBaseSet(role).Count;
        }

        public static int getWorkersOutOfBaseCount(Str role)
        {
            return getWorkersOutOfBaseSet(role).Count;
        }

        public static int getWorkersLockedCount(Str role)
        {
            return myWorkersLockedCount.Get(role);
        }

        public static int getWorkersToRemove(Str role)
        {
            return myWorkersRemove.Get(role);
        }

        public static void setWorkersToRemove(Str role, int counter)
        {
            myWorkersRemove.Put(role, counter);
        }

        /// <summary>
        /// Destroys one parked worker at once when any is at base. Otherwise it records one pending
        /// removal, which the next worker to return applies in parkWorkerAtBase.
        /// </summary>
        public static void unRegisterWorkersAmount(Str role, int count)
        {
            HashSet<Entity> atBase = getWorkersAtBaseSet(role);
            if(atBase.Count > 0)
            {
                foreach(Entity worker in atBase)
                {
                    atBase.Remove(worker);
                    getFreeWorkersAtBaseSet(role).Remove(worker);
                    removeWorker(worker);
                    // Breaking right after Remove keeps the enumerator from stepping on over a set
                    // that was just changed.
                    break;
                }
            }
            else
            {
                //leave must happen after get back to base
                myWorkersRemove.Put(role, myWorkersRemove.Get(role) + 1);
            }
        }

        public static void removeWorker(Entity entity)
        {
            EntityUtils.destroyEntity(entity);
        }

        /// <summary>
        /// An unknown role gets an empty queue created and answers false.
        /// </summary>
        public static bool isThereWork(Str role)
        {
            PriorityQueue o = getQueue(role);
            return o.count() > 0;
        }

        /// <summary>
        /// Orders entries by AddEntityToQueueEvent.CompareTo; any other object type in the queue
        /// would fail the cast.
        /// </summary>
        private class QueueEntryComparer:IComparer
        {
            public int Compare(object x1, object y1)
            {
                AddEntityToQueueEvent x = (AddEntityToQueueEvent) x1;
                AddEntityToQueueEvent y = (AddEntityToQueueEvent) y1;
                return x.CompareTo(y);
            }
        }

        /// <summary>
        /// A request is taken only if enough free workers exist for all its missing slots: with 3
        /// required, 1 assigned and 1 free, 2 &gt; 1 returns false. The request stays at the head
        /// until its last slot fills, so workers asking in turn join the same job.
        /// </summary>
        private static bool acceptActorWork(Str role, Entity worker,
            PriorityQueue queue, List<WorkerBaseFeature> list, WorkQueueEntry min, AddEntityToQueueEvent evt)
        {
            int freeWorkersCount1 = evt.getRequiredWorkersCount(role) - evt.getAssignedWorkersCount(role);
            if(freeWorkersCount1 > getFreeWorkersCount(role))
            {
                return false;
            }
            
            // The first registered base of the role processes the request, whichever base the
            // worker came from.
            WorkerBaseFeature workerBaseFeature = list[0];
            EntityBase dotBase = evt.myEntity;
            List<Node<SpotNode>> path = WorkerBaseFeature.findPath(worker, dotBase,
                evt.getActorData(role).myInteractionDot);
            // With no path to the interaction dot the request is left untouched and the worker
            // stays unassigned.
            if(path == null)
            {
                return false;
            }
            
            evt.addWorker(role, worker);
            if(evt.getAssignedWorkersCount(role) == evt.getRequiredWorkersCount(role))
            {
                queue.remove(min);
            }

            // The base gets the request and path first; then the worker leaves the free sets and,
            // if it was parked, moves out of base.
            workerBaseFeature.processWorkRequest(evt, path, worker);
            busyWorker(role, worker);
            decWorker(role, worker);
            return true;
        }

        /***
         * Core method of the unit work system.
         *
         * 1. Check is there any work.
         * 2. check is there acceptors role for this work.
         * 3. check is have enough free workers.
         * */
        public static bool acceptWork(Str role, Entity worker)
        {
            PriorityQueue q = getQueue(role);
            if(q == null) return false;
            if(q.count() == 0) return false;
            // A role with no registered base never takes work, even with a non-empty queue.
            List<WorkerBaseFeature> acceptors = myWorkerAcceptors.Get(role);
            if(acceptors != null && acceptors.Count > 0)
            {
                // Only the highest-priority entry is tried; if it cannot be staffed or reached,
                // the call returns false without trying later entries.
                WorkQueueEntry entry = q.peek();
                AddEntityToQueueEvent evt = (AddEntityToQueueEvent) entry.getValue();
                return acceptActorWork(role, worker, q, acceptors, entry, evt);
            }

            return false;
        }


        /***
         * When work impossible
         */
        public static void rejectWork(Str role, AddEntityToQueueEvent work)
        {
            // Removes the request from this role's queue only; other roles' queues that hold it
            // keep it.
            getQueue(role).remove(work);
        }

        public static List<WorkerBaseFeature> getWorkerBases(Str role)
        {
            return myWorkerAcceptors.Get(role);
        }

        /***
         * Engine registers worker acceptor plugin to take work.
         */
        public static void registerWorkerRole(Str role, WorkerBaseFeature workerBaseFeature)
        {
            // Bases keep registration order, and getWorkerBases callers and acceptActorWork use
            // the one at index 0.
            List<WorkerBaseFeature> list = myWorkerAcceptors.Get(role);
            if(list == null)
            {
                list = new List<WorkerBaseFeature>();
                myWorkerAcceptors.Put(role, list);
            }
            
            list.Add(workerBaseFeature);
        }

        public static void unRegisterWorkerRole(Str role, WorkerBaseFeature workerBaseFeature)
        {
            List<WorkerBaseFeature> list = myWorkerAcceptors.Get(role);
            if(list != null)
            {
                list.Remove(workerBaseFeature);
            }
        }

        /// <summary>
        /// Runs the mark's toggleable effect, if it has one, then returns the entity to the
        /// particle pool.
        /// </summary>
        private static void _destroyCheckMark(Entity checkMark)
        {
            ToggleableEffect animationComponent = checkMark.GetComponent<ToggleableEffect>(ToggleableEffect.TypeIndex);
            if(animationComponent != null)
            {
                animationComponent.apply(checkMark);
            }

            GameContext.ParticlePool.Release(checkMark);
        }

        public static bool removeCheckMark(Entity entity, bool workCancel = false)
        {
            // The job mapping is dropped even when no mark exists; the result only says whether a
            // mark was found and released.
            mapJobs.Remove(entity);
            Entity checkMark = mapCheckMarks.Get(entity);
            if(checkMark != null)
            {
                mapCheckMarks.Remove(entity);
                _destroyCheckMark(checkMark);
                GameContext.Events.fireEvent(new CheckMarkEvent(entity, false, workCancel));
                return true;
            }

            return false;
        }

        private static void tryAddToQueue(AddEntityToQueueEvent evt)
        {
            bool markChanged;
            // Fallback actions run only for actor work that was neither queued nor found already
            // queued; an entity already in mapJobs returns true and skips them.
            bool addedToQueue = _tryAddToQueue(evt, out markChanged);
            if(evt.myIsActorWorkFeature && !markChanged && !addedToQueue)
            {
                ActorWorkFeature actorWorkFeature = EntityUtils.getActorWorkFeature(evt.myEntity);
                if(actorWorkFeature != null)
                {
                    actorWorkFeature.doActionsWhenCannotQueueForFork(evt.myEntity);
                }
            }
        }

        private static void tryCancelWorkOnItem(CancelWorkOnItemEvent evt)
        {
            cancelWorkOnItem((Entity) evt.myEntity, evt.myWorkRequest);
        }

        /// <summary>
        /// Finds the job through mapJobs, so only requests that got a check mark can be cancelled
        /// here; with no job, only a mark is removed.
        /// </summary>
        public static void tryCancelWorkOnItem(Entity entity)
        {
            cancelWorkOnItem(entity, mapJobs.Get(entity));
        }

        public static bool cancelWorkOnItem(Entity entity, AddEntityToQueueEvent acceptedJob)
        {
            // The job cannot be cancelled once a worker has reached the work place or cancelling
            // is blocked; the check mark then stays.
            if(acceptedJob != null)
            {
                if(acceptedJob.myWorkersAtWorkPlace != 0 || acceptedJob.myBlockCancel)
                {
                    return false;
                }
            }
            // The workCancel flag in the resulting CheckMarkEvent is true only when a job existed.
            removeCheckMark(entity, acceptedJob != null);

            if(acceptedJob != null)
            {
                acceptedJob.cancelWork();

                // For each role, the request leaves that queue and the entity's interaction dots
                // for that role are enabled again.
                for(int i = 0; i < acceptedJob.getActorRoles().Count; i++)
                {
                    getQueue(acceptedJob.getActorRoles()[i]).remove(acceptedJob);
                    myDotsResult.Clear();
                    DotRegistry.LoadDotsByName(entity, acceptedJob.getActorData(acceptedJob.getActorRoles()[i]).myInteractionDot, myDotsResult);
                    DotRegistry dotRegistry = entity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
                    for(int j = 0; j < myDotsResult.GetCount(); j++)
                    {
                        dotRegistry.EnableDot(myDotsResult.GetAt(j).myId);
                    }
                }

                mapJobs.Remove(entity);
                FeatureBase feature = acceptedJob.myFeatureBase;
                if(feature != null)
                {
                    // The refund is announced twice, as resources added at the entity's position
                    // and as a RefundCostEvent, and only when the cost list is not empty.
                    feature.refundCost();
                    if(feature.getCost().Count > 0)
                    {
                        GameContext.Events.fireEvent(new ResourcesAddedEvent(feature.getCost(),
                            entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject()
                                .transform.position));
                        GameContext.Events.fireEvent(new RefundCostEvent(feature.getCost()));
                    }
                }

                WorkDataComponent blackboard = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                // Undoes the acceptedForWork flag that addCheckMark set.
                blackboard.data.Put(SystemStrings.str_acceptedForWork, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the queue on first use, so the result is never null.
        /// </summary>
        private static PriorityQueue getQueue(Str role)
        {
            PriorityQueue queue = myWorkQueue.Get(role);
            if(queue == null)
            {
                queue = new PriorityQueue(new QueueEntryComparer());
                myWorkQueue.Put(role, queue);
            }

            return queue;
        }

        private static bool _tryAddToQueue(AddEntityToQueueEvent evt,
            out bool markChanged)
        {
            markChanged = false;
            // These rejections return false with markChanged false, which makes tryAddToQueue run
            // the cannot-queue actions for actor work.
            if(EntityUtils.isMarkedAsDestroyed(evt.myEntity))
            {
                return false;
            }

            if(EntityUtils.isUnderConstruction(evt.myEntity))
            {
                return false;
            }

            FeatureCallbacks props = evt.myEntity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            // A feature that is no longer the entity's current feature of its name is rejected
            // unless the entity has a featuresMenu feature; an entity without feature callbacks
            // passes.
            if(props != null && props.descriptor.getFeature(evt.myFeatureBase.getName()) != evt.myFeatureBase && props.descriptor.getFeature(SystemStrings.str_featuresMenu) == null)
            {
                return false;
            }

            // Only requests that went through addCheckMark are in mapJobs, so this check finds
            // actor work only.
            AddEntityToQueueEvent alreadyHas = mapJobs.Get(evt.myEntity);
            if(alreadyHas != null)
            {
                return true;
            }

            List<Str> roles = evt.getActorRoles();
            for(int i=0;i<roles.Count;i++)
            {
                // The same event object goes into every role's queue it names.
                getQueue(roles[i]).add(evt);    
            }

            if(evt.myIsActorWorkFeature)
            {
                addCheckMark(evt.myFeatureBase, evt);
            }

            // Set whenever the request was queued, with or without a check mark.
            markChanged = true;
            return true;
        }

        private static void addCheckMark(FeatureBase queueForWork, AddEntityToQueueEvent evt)
        {
            TransformComponent displayObjectComponent = evt.myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            // The feature's cost is spent at queue time; cancelWorkOnItem refunds it.
            queueForWork.canDoActionsAndSpend();
            List<CalcVarBase> cost = queueForWork.getCost();
            if(cost.Count > 0)
            {
                GameContext.Events.fireEvent(new ResourcesRemovedEvent(cost, displayObjectComponent.getBaseObject().transform.position));
            }

            // The mark is an arrowapply animation entity attached to the level's grid layer.
            Entity checkMark = new MeshAnimatorSerializer(str_arrowapply, SystemStrings.str_idle0).createEntity(null);
            TransformComponent checkMarkDisplay =
                checkMark.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            BaseObject baseObject = checkMarkDisplay.getBaseObject();
            DisplayObject gridLayer = LevelObject.getLevelObject().getGridLayer();
            gridLayer.addChild(baseObject, new Vector3());
            Dot dot = DotRegistry.FindSelectorDot(evt.myEntity);
            Vector3 dotPosition = DotRegistry.ComputeDotPosition(evt.myEntity, dot, displayObjectComponent, false);
            Bounds frameAABB = baseObject.calculateFrameAABB();
            float addX = ((frameAABB.max.x - frameAABB.min.x) / 6f);
            // Shifted right by a sixth of the mark's frame width, so a width of 60 adds 10 to the
            // dot x. Depth is grid-layer z minus 90 minus dot z; e.g. 0 and 5 give -95.
            checkMarkDisplay.setPosition(new Vector3(
                NIMathUtils.roundXdigits(dotPosition.x + addX, 2),
                NIMathUtils.roundXdigits(dotPosition.y, 2),
                gridLayer.transform.localPosition.z - 90 - dotPosition.z));
            checkMarkDisplay.setScale(AppConfig2.GetCheckMarkScale(), AppConfig2.GetCheckMarkScale());
            checkMarkDisplay.applyTransform();
            // Both maps and the acceptedForWork flag are set together, so removeCheckMark and
            // cancelWorkOnItem can undo them.
            mapCheckMarks.Put(evt.myEntity, checkMark);
            mapJobs.Put(evt.myEntity, evt);
            WorkDataComponent blackboard = evt.myEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            blackboard.data.Put(SystemStrings.str_acceptedForWork, SystemStrings.str_acceptedForWork);
            List<Str> roles = evt.getActorRoles();
            for(int i = 0; i < roles.Count; i++)
            {
                GameContext.Events.fireEvent(new VoiceEvent(roles[i]));
            }

            // Fades the mark in from alpha 0 to 1 over 0.25. The destroy handler completes and
            // destroys the tween, so the tween ends with the mark.
            Tween tween = EffectFactory.AlphaEffect(baseObject.rendererHolder, true, 0, 1, 0.25f, EaseCurves3.Calculate);
            TweenManager.Add(tween);
            baseObject.addDestroyHandler(() =>
            {
                tween.Complete(false);
                tween.destroy(false);
            });
            GameContext.Events.fireEvent(new CheckMarkEvent(evt.myEntity, true, false));
        }

        public static int getMarkersCount()
        {
            return mapCheckMarks.Count;
        }

        public static bool isEntityMarked(Entity entity)
        {
            return mapCheckMarks.Get(entity) != null;
        }

        /// <summary>
        /// Resets all per-level worker and job state; bases registered in myWorkerAcceptors are
        /// kept.
        /// </summary>
        public static void clearQueue()
        {
            myWorkersRemove.Clear();
            myWorkersAtBase.Clear();
            myWorkersOutOfBase.Clear();
            myFreeWorkersAtBase.Clear();
            myFreeWorkersOutOfBase.Clear();
            myWorkersLockedCount.Clear();
            mapCheckMarks.Clear();
            mapJobs.Clear();
            myWorkQueue.Clear();
        }

        /// <summary>
        /// Prefers a free worker out of base, as canGetWork does. Within a set, the one returned
        /// follows HashSet enumeration order.
        /// </summary>
        public static Entity getFreeWorker(Str role)
        {
            IEnumerator<Entity> cursor = getFreeWorkersOutOfBaseSet(role).GetEnumerator();
            if(cursor.MoveNext())
            {
                return cursor.Current;
            }

            cursor = getFreeWorkersAtBaseSet(role).GetEnumerator();
            if(cursor.MoveNext())
            {
                return cursor.Current;
            }

            return null;
        }

    }
}
