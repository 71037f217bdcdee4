/*
 * Runs one worker's part of a cooperative work job on a target entity, as a behaviour-tree node
 * that returns Running until its phase is done. Workers record their arrival in a counter shared
 * on the work request. The last one to arrive starts the job, shows the progress bar and advances
 * the progress. A shared working-process value moves each worker from work through stopping to
 * stopped, and completion is handled by the last arrival. Per-target state lives in the target's
 * WorkDataComponent and per-worker state in the worker's. Progress bars are tracked in a static
 * set and returned to their pool when a level completes or unloads.
 */
namespace Serialization.Values
{
    using Alignments;
    using App.Cheats;
    using App.Editor.Events;
    using App.Jobs;
    using ni.ai.b3;
    using ni.game.based;
    using ni.game.logic;
    using ni.game.logic.actions;
    using ni.game.logic.features;
    using ni.game.logic.workqueue;
    using ni.ui;
    using ni.utils;
    using ni.utils.math;
    using ni.utils.str;
    using System.Collections.Generic;
    using UnityEngine;

    public class UnitWorkNode : ni.ai.b3.Node
    {
        /// <summary>
        /// Reused buffer for interaction dots during completion. It is cleared before each load, so
        /// nothing carries over between roles.
        /// </summary>
        private readonly ActionList<ni.game.spots.Dot> myDots = new ActionList<ni.game.spots.Dot>(8);
        private static readonly Str str_originalWorkFPS = Str.create("originalWorkFPS");
        private static readonly Str str_conquerProgressBar = Str.create("workProgressBar");
        private static readonly Str str_lastTimeSnapshot = Str.create("lastTimeSnapshot");

        public UnitWorkNode() : base("UnitWorkNode")
        {
        }

        /// <summary>
        /// Turns entity toward the middle of target's largest bounding box, shifted by target's
        /// transform position. For example, with minX 2, maxX 6 and transform x 10, the point's x
        /// is 6 - 4/2 + 10 = 14.
        /// </summary>
        private void rotateTowardsCenter(EntityBase entity, EntityBase target)
        {
            TransformComponent targetTransform = target.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            Bounds bounds = targetTransform.getBaseObject().calculateMaxAABB();
            float minX = bounds.min.x;
            float maxX = bounds.max.x;
            float minY = bounds.min.y;
            float maxY = bounds.max.y;
            Vector2 center = new Vector2(
                maxX - (maxX - minX) / 2f + targetTransform.x,
                maxY - (maxY - minY) / 2f + targetTransform.y);
            ni.utils.EntityUtils.rotateEntityToPoint(entity, center);
        }

        /// <summary>
        /// The actor faces a named dot on the target if one is given. Otherwise it takes a fixed
        /// camera orientation when that value is zero or more, and failing both it faces the
        /// target's centre. The target then faces the actor's centre if asked, or otherwise the
        /// actor's named dot.
        /// </summary>
        private void rotateActorAndTarget(
            Entity actor,
            Entity target,
            int orientationCamera,
            bool rotateTargetToActor,
            Str rotateActorToTargetDot,
            Str rotateTargetToActorDot)
        {
            if (!Str.isNullOrEmpty(rotateActorToTargetDot))
            {
                ni.utils.EntityUtils.rotateEntityToPoint(actor, (Vector2)DotRegistry.GetDotPosition(target, rotateActorToTargetDot));
            }
            else if (orientationCamera >= 0)
            {
                ni.utils.EntityUtils.setCamera(actor, orientationCamera);
            }
            else
            {
                rotateTowardsCenter(actor, target);
            }

            if (rotateTargetToActor)
            {
                rotateTowardsCenter(target, actor);
            }
            else if (!Str.isNullOrEmpty(rotateTargetToActorDot))
            {
                ni.utils.EntityUtils.rotateEntityToPoint(target, (Vector2)DotRegistry.GetDotPosition(actor, rotateTargetToActorDot));
            }
        }

        /// <summary>
        /// The node's blackboard entry stores this worker's arrival number, where 0 means it has
        /// not yet arrived. The first pass registers the worker. Later passes wait for all workers,
        /// then follow the working-process value on the worker's data: no value means working, then
        /// stopping, then stopped.
        /// </summary>
        private ni.ai.b3.NodeResult processWork(Entity me, Blackboard blackboard, ni.ai.b3.NodeResult result = ni.ai.b3.NodeResult.Running)
        {
            Blackboard.StackEntry me2 = blackboard.getCurrentNode();

            WorkDataComponent workerData = me.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            WorkComponent meWorkComponent = me.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
            AddEntityToQueueEvent evt = meWorkComponent.workRequest;
            Entity entity = evt.myEntity;
            ni.game.logic.features.ActorWorkFeature evtActorWorkFeature = evt.myActorWorkFeature;
            List<Str> evtActorRoles = evtActorWorkFeature.getActorRoles();
            WorkDataComponent targetData = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            MeshAnimationState me_AnimationComponent = me.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
            ni.animation.mesh.MeshAnimator animator = me_AnimationComponent.meshAnimator;
            FeatureCallbacks me_DimensionComponent = me.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            FeatureCallbacks evtDimensionComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            Str actorRole = me_DimensionComponent.descriptor.getRole();
            // Work duration is the feature's work time times the boot manager's coefficient times
            // the job speed, divided by 1000. For example, 4000 × 1 × 1 / 1000 gives 4.
            float evtEntityDuration = evtActorWorkFeature.getWorkTime() * GameContext.BootManager().getWorkTimeCoeff(entity) * meWorkComponent.myJobSpeed.Invoke() / 1000f;

            if (me2.IntValue == 0)
            {
                // The first time through, update the work personnel calculations and start the animation.
                if (targetData.data.Get(actorRole) == null)
                {
                    targetData.data.Put(actorRole, 0);
                }
                ActorData actorData = evtActorWorkFeature.getActorData(actorRole, (int)targetData.data.Get(actorRole));
                targetData.data.Put(actorRole, (int)targetData.data.Get(actorRole) + 1);
                // The shared counter on the request gives the arrival order, which is stored so
                // later passes know whether this worker was first or last.
                me2.IntValue = ++evt.myWorkersAtWorkPlace;
                // Only the first arrival removes the check mark and marks the target as under
                // construction.
                if (me2.IntValue == 1)
                {
                    UnitWorkQueue.removeCheckMark(entity, false);
                    ni.utils.EntityUtils.setUnderConstruction(entity, true);
                }
                // Only the last arrival resets the progress to 0, stamps the start time, runs
                // every worker's and the target's pre-work actions and fires the start events.
                if (me2.IntValue == evt.getTotalActorsAmount())
                {
                    // First time lets fire the BeforeWorkEvent
                    targetData.data.Put(str_lastTimeSnapshot, ClickBlocker.getTime(true));
                    targetData.data.Put(SystemStrings.str_workPercentage, 0f);

                    GameContext.Events.fireEvent(new BeforeWorkOnItemEvent(entity));
                    // Let all Busy workers perform their prework action
                    foreach (Str role in evtActorRoles)
                    {
                        List<Entity> workers = evt.getWorkers(role);

                        if (workers != null)
                        {
                            for (int actorIndex = 0; actorIndex < workers.Count; ++actorIndex)
                            {
                                evtActorWorkFeature.doActionsBeforeWorkWorker(workers[actorIndex], role);
                            }
                        }
                    }

                    if (!evtActorWorkFeature.isUnbindBlocked())
                    {
                        evtDimensionComponent.descriptor.unbind(entity);
                    }
                    evtActorWorkFeature.doActionsBeforeWorkTarget(entity, null);
                    // A bar is shown only when the work has a positive duration and the feature
                    // asks for a visible bar.
                    if (evtEntityDuration > 0.0f && evtActorWorkFeature.isProgressBarVisible())
                    {
                        showProgressBar(me, targetData, me_AnimationComponent);
                    }

                    GameContext.Events.fireEvent(new StartWorkOnItemEvent(entity));
                }
                animator.setSequence(actorData.myActorSequence, false);
                workerData.data.Put(SystemStrings.str_actorSequenceOnWork, actorData.myActorSequence);
                workerData.data.Put(SystemStrings.str_actorSequenceOnFinish, actorData.myActorSequenceOnFinish);
                float currentSequenceFPS = animator.getCurrentSequenceFPS();
                // The animation slows in proportion to job speed: 30 fps at speed 2 becomes 15.
                // The original rate is saved so the stop paths can restore it.
                animator.setCurrentSequenceFPS((int)(currentSequenceFPS / meWorkComponent.myJobSpeed.Invoke()));
                workerData.data.Remove(SystemStrings.str_workingProcess);
                workerData.data.Put(str_originalWorkFPS, currentSequenceFPS);

                // Possibly rotate the actor/target towards each other.
                rotateActorAndTarget(
                    me,
                    entity,
                    actorData.myOrientationCamera,
                    actorData.myRotateTargetToActor,
                    actorData.myRotateActorToTargetDot,
                    actorData.myRotateTargetToActorDot);

                // Finish sequence and bag-result flag are exposed on the blackboard for nodes that
                // run after this one.
                blackboard.setStringVar(SystemStrings.str_actorSequenceOnFinish, actorData.myActorSequenceOnFinish.String);
                blackboard.setBoolVar(SystemStrings.str_actorBagOnFinish, actorData.myResult == SystemStrings.str_bagResult);

                // Play the start of cooperate action sound.
                if (!string.IsNullOrEmpty(evtActorWorkFeature.soundPath))
                {
                    if (evtActorWorkFeature.mySoundDuringAction)
                    {
                        PlaySoundAction.processAudioSource(me, evtActorWorkFeature.soundPath, 0, evtActorWorkFeature.mySoundDelayBetweenSounds, evtActorWorkFeature.mySoundLabel);
                    }
                    else
                    {
                        PlaySoundAction.processAudioSource(me, evtActorWorkFeature.soundPath, evtActorWorkFeature.mySoundCount, evtActorWorkFeature.mySoundDelayBetweenSounds, evtActorWorkFeature.mySoundLabel);
                    }
                }
            }
            // check if everybody is here
            if (evt.myWorkersAtWorkPlace != evtActorWorkFeature.getTotalActorsCount())
            {
                return ni.ai.b3.NodeResult.Running;
            }
            Str str1 = (Str)workerData.data.Get(SystemStrings.str_workingProcess);
            // If the work is being stopped...
            if (str1 == SystemStrings.str_stopping)
            {
                // Stopping ends once the animator has left the work sequence. The saved frame rate
                // is restored, the role count is cleared and the worker is marked stopped.
                if (animator.getCurrentSequenceName(true) != workerData.data.Get(SystemStrings.str_actorSequenceOnWork))
                {
                    if (workerData.data.ContainsKey(str_originalWorkFPS))
                    {
                        // Clearing the role count to null lets a later first pass start counting
                        // that role from 0 again.
                        targetData.data.Put(actorRole, null);
                        animator.setCurrentSequenceFPS(TypeConvert.asInt(workerData.data.Get(str_originalWorkFPS)));
                        workerData.data.Remove(str_originalWorkFPS);
                    }
                    workerData.data.Put(SystemStrings.str_workingProcess, SystemStrings.str_stopped);
                }
                return ni.ai.b3.NodeResult.Running;
            }
            else if (str1 == SystemStrings.str_stopped)
            {
                // If we are in the completion stage...
                if (me2.IntValue != evtActorWorkFeature.getTotalActorsCount())
                {
                    return ni.ai.b3.NodeResult.Success;
                }
                targetData.data.Remove(SystemStrings.str_acceptedForWork);
                removeProgressBar(targetData);

                GameContext.Events.fireEvent(new WorkCompletedEvent(entity));

                FeatureBase featureBase = evtActorWorkFeature.getWorkCompletedFeature();
                if (featureBase == null)
                {
                    // If the object didn't specify a custom feature, look for the generic 'Work completed feature'.
                    featureBase = evtDimensionComponent.descriptor.getFeature(SystemStrings.str_workCompleted);
                }
                // Interaction dots for every role (read from each role's first ActorData) are
                // enabled again on the target.
                for (int index = 0; index < evtActorWorkFeature.getActorRoles().Count; ++index)
                {
                    myDots.Clear();
                    DotRegistry.LoadDotsByName(
                        entity,
                        evtActorWorkFeature.getActorData(evtActorWorkFeature.getActorRoles()[index], 0).myInteractionDot,
                        myDots);

                    DotRegistry dotRegistry = entity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
                    for (int dotIndex = 0; dotIndex < myDots.GetCount(); ++dotIndex)
                    {
                        dotRegistry.EnableDot(myDots.GetAt(dotIndex).myId);
                    }
                }

                ni.utils.EntityUtils.setUnderConstruction(entity, false);

                if (featureBase != null)
                {
                    // If the target has a particles index, its work-completed effect is restarted,
                    // or a new spray is created, placed at the entity offset by 300 along z.
                    featureBase.doActions(entity, new Callback(() =>
                    {
                        TransformComponent entityTransform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                        ParticlesIndex particlesIndex = entity.GetComponent<ParticlesIndex>(ParticlesIndex.TypeIndex);
                        if (particlesIndex != null)
                        {
                            ParticlesObject particles = particlesIndex.GetParticles(SystemStrings.str_workCompleted);
                            if (particles == null)
                            {
                                particles = ParticlesEffects.upwardSpray(str_conquerStarSpray, str_idle0);
                            }
                            else
                            {
                                particles.stop();
                                particles.play();
                            }
                            Vector3 position = entityTransform.getBaseObject().transform.position;
                            particles.transform.position = new Vector3(position.x, position.y, position.z - 300f);
                        }
                    }));
                }

                // Check to see if there is a 'Returned to base' feature available from the feature or the target.
                FeatureBase evtReturnedFeature = evtActorWorkFeature.getReturnedToBaseFeature();
                // The work feature's own returned-to-base feature takes priority, and the target
                // descriptor's generic one is the fallback. Either is stored on the worker's data.
                if (evtReturnedFeature == null)
                {
                    evtReturnedFeature = evtDimensionComponent.descriptor.getFeature(SystemStrings.str_returnedToBase);
                }
                if (evtReturnedFeature != null)
                {
                    workerData.data.Put(SystemStrings.str_returnedToBase, evtReturnedFeature);
                }

                workerData.data.Remove(SystemStrings.str_workPercentage);
                GameContext.Events.fireEvent(new FinishWorkOnItemEvent(entity));
                // And we are done!
                return ni.ai.b3.NodeResult.Success;
            }
            else
            {
                // If we are in the main work process stage...
                object obj1 = targetData.data.Get(SystemStrings.str_workPercentage);
                object obj2 = targetData.data.Get(str_lastTimeSnapshot);
                float num1;
                if (obj1 == null)
                {
                    num1 = 0.0f;
                }
                else
                {
                    num1 = (float)obj1;
                }
                float percentageComplete = num1;
                float realTimeSnapshot = ClickBlocker.getTime(true);
                // Remaining time is the unfinished share of the duration minus the time since the
                // last snapshot. With duration 4, 25% done and 0.5 elapsed, it is 4 × 0.75 - 0.5 =
                // 2.5, so progress becomes 1 - 2.5/4 = 0.375.
                float currentWorkersDuration = evtEntityDuration * (1f - percentageComplete) - (realTimeSnapshot - (float)obj2);
                if (currentWorkersDuration > 0.0f)
                {
                    // Only the last arrival writes progress and the snapshot. Other workers read
                    // the same values but do not advance them.
                    if (me2.IntValue == evtActorWorkFeature.getTotalActorsCount())
                    {
                        float percentageNow = 1f - currentWorkersDuration / evtEntityDuration;
                        targetData.data.Put(SystemStrings.str_workPercentage, percentageNow);
                        targetData.data.Put(str_lastTimeSnapshot, realTimeSnapshot);
                        updateProgressBarState(targetData, percentageNow);
                    }
                    return ni.ai.b3.NodeResult.Running;
                }
                // When time has run out, the worker switches to stopping. The stop callback
                // restores the frame rate, resumes the stop handler and marks the worker stopped.
                workerData.data.Put(SystemStrings.str_workingProcess, SystemStrings.str_stopping);
                if (evtActorWorkFeature.mySoundDuringAction)
                {
                    PlaySoundAction.stopAudioSource(me, evtActorWorkFeature.mySoundLabel);
                }

                StopHandlerComponent stopHandler = me.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                stopHandler.StopWithCallback(new Callback(() =>
                {
                    if (workerData.data.ContainsKey(str_originalWorkFPS))
                    {
                        targetData.data.Put(actorRole, null);
                        animator.setCurrentSequenceFPS(TypeConvert.asInt(workerData.data.Get(str_originalWorkFPS)));
                        workerData.data.Remove(str_originalWorkFPS);
                    }
                    stopHandler.Play();
                    workerData.data.Put(SystemStrings.str_workingProcess, SystemStrings.str_stopped);
                }));
                return ni.ai.b3.NodeResult.Running;
            }
        }

        /// <summary>
        /// Used when the request is not an actor work feature. The arrival event fires on the first
        /// pass only, then the node stays Running until the work is cancelled, and then clears the
        /// worker's process state and succeeds.
        /// </summary>
        private ni.ai.b3.NodeResult checkMoveTowardsWorkPlace(Entity e, Blackboard blackboard, ni.ai.b3.NodeResult result = ni.ai.b3.NodeResult.Running)
        {
            WorkDataComponent myWorkingComponent = e.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            WorkComponent workComponent = e.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
            AddEntityToQueueEvent evt = workComponent.workRequest;
            Entity evtSelf = evt.myEntity;
            Str str1 = (Str)myWorkingComponent.data.Get(SystemStrings.str_workingProcess);
            if (str1 != SystemStrings.str_arrived)
            {
                // If this is the first time we are checking, inform listeners of the arrival event.
                GameContext.Events.fireEvent(new WorkerArrivedEvent(e, evtSelf, blackboard));
                myWorkingComponent.data.Put(SystemStrings.str_workingProcess, SystemStrings.str_arrived);
            }
            if (workComponent.workCanceled)
            {
                myWorkingComponent.data.Remove(SystemStrings.str_workingProcess);
                return ni.ai.b3.NodeResult.Success;
            }
            return ni.ai.b3.NodeResult.Running;
        }

        /// <summary>
        /// Dispatches on the request: cooperative actor work runs the full work process, anything
        /// else only waits at the work place.
        /// </summary>
        public override ni.ai.b3.NodeResult doJob(Entity me, Blackboard blackboard, ni.ai.b3.NodeResult result = ni.ai.b3.NodeResult.Running)
        {
            AddEntityToQueueEvent evt = me.GetComponent<WorkComponent>(WorkComponent.TypeIndex).workRequest;
            if (evt.myIsActorWorkFeature)
            {
                return processWork(me, blackboard, result);
            }
            return checkMoveTowardsWorkPlace(me, blackboard, result);
        }

        /// <summary>
        /// Creating this instance registers the level-end listeners once for the class.
        /// </summary>
        private static WorkProgressListeners progressListeners = new WorkProgressListeners();

        /// <summary>
        /// Every bar currently taken from the pool, so all of them can be returned at once when a
        /// level ends.
        /// </summary>
        private static readonly HashSet<ProgressBarControl> myActiveProgressBarControls = new HashSet<ProgressBarControl>(); //for quick removing on level unload

        private static readonly Str str_conquerStarSpray = Str.create("winstar");
        private static readonly Str str_idle0 = Str.create("idle0");

        /// <summary>
        /// Does nothing if the target has no bar. Otherwise the bar is untracked, deactivated,
        /// returned to the pool and its key removed.
        /// </summary>
        private static void removeProgressBar(WorkDataComponent cityData)
        {
            ProgressBarControl progressBarControl = cityData.data.Get(str_conquerProgressBar) as ProgressBarControl;
            if (progressBarControl != null)
            {
                myActiveProgressBarControls.Remove(progressBarControl);
                progressBarControl.setActive(false);
                ProgressBarControl.pushToPool(progressBarControl);
                cityData.data.Remove(str_conquerProgressBar);
            }
        }

        public static ProgressBarControl GetProgressBar(WorkDataComponent cityData)
        {
            return cityData.data.Get(str_conquerProgressBar) as ProgressBarControl;
        }

        public static void AssignProgressBar(EntityBase city, ProgressBarControl progressBar)
        {
            ni.utils.EntityUtils.setBlackboardValue(city, str_conquerProgressBar, progressBar);
        }

        private static void updateProgressBarState(WorkDataComponent cityData, float percents)
        {
            ProgressBarControl progressBar = GetProgressBar(cityData);
            if (progressBar != null)
                progressBar.setValue(percents, false);
        }

        /// <summary>
        /// Takes a bar from the pool, tracks it and stores it on the given data. It is placed above
        /// the city entity: x rounded to two digits, y at the animation frame's top plus 0.08, and
        /// z at the grid layer's z minus 90 minus the bar's own zIndex.
        /// </summary>
        private static void showProgressBar(
            Entity city,
            WorkDataComponent citySelfWorkComponent,
            MeshAnimationState cityAnimationState)
        {
            ProgressBarControl fromPool = ProgressBarControl.getFromPool("UnitWorkProgressBarControl");
            myActiveProgressBarControls.Add(fromPool);
            fromPool.setActive(true);
            citySelfWorkComponent.data.Put(str_conquerProgressBar, fromPool);

            TransformComponent cityTransformComponent = city.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            float iconY = cityAnimationState.meshAnimator.getFrameTopY(cityTransformComponent) + 0.08f;
            LevelObject level = LevelObject.getLevelObject();
            fromPool.transform.position = new Vector3(
                NIMathUtils.roundXdigits(cityTransformComponent.x, 2),
                NIMathUtils.roundXdigits(iconY, 2),
                level.getGridLayer().transform.position.z - 90.0f - fromPool.zIndex);
        }

        private class WorkProgressListeners
        {
            public WorkProgressListeners()
            {
                GameContext.Events.registerListener<TriggerCompletedEvent>(new ni.events.EventCallback<TriggerCompletedEvent>(this.onTriggerCompletedEvent));
                GameContext.Events.registerListener<LevelUnLoadedEvent>(new ni.events.EventCallback<LevelUnLoadedEvent>(this.onLevelUnLoadedEvent));
            }

            /// <summary>
            /// Deactivates and pools every tracked bar, then empties the set after the loop so the
            /// enumeration is not disturbed.
            /// </summary>
            private void cleanAfter()
            {
                IEnumerator<ProgressBarControl> enumerator = myActiveProgressBarControls.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ProgressBarControl current = enumerator.Current;
                    current.setActive(false);
                    ProgressBarControl.pushToPool(current);
                }
                myActiveProgressBarControls.Clear();
            }

            /// <summary>
            /// Only the "levelCompleted" trigger action clears the bars, and other triggers are
            /// ignored.
            /// </summary>
            private void onTriggerCompletedEvent(TriggerCompletedEvent e)
            {
                switch (e.TRIGGER_ACTION)
                {
                    case "levelCompleted":
                        cleanAfter();
                        break;
                }
            }

            private void onLevelUnLoadedEvent(LevelUnLoadedEvent e)
            {
                cleanAfter();
            }
        }
    }

    /// <summary>
    /// Fired by the last worker once the work on the target is complete and the dots are enabled
    /// again.
    /// </summary>
    public class WorkCompletedEvent : ni.events.AbstractEvent
    {
        public readonly Entity Entity;

        public WorkCompletedEvent(Entity unit)
        {
            this.Entity = unit;
        }
    }

    /// <summary>
    /// Pool factory for Bits that registers itself as the cleaner, so Reset clears a Bits instance
    /// before it is reused.
    /// </summary>
    public class BitsFactory : PoolBase, IPoolFactory, IPoolCleaner
    {
        public BitsFactory()
        {
            this.Setup(string.Empty, 256, this, this, null);
        }

        public void Reset(object pooled)
        {
            ni.utils.bits.Bits bits = (ni.utils.bits.Bits)pooled;
            bits.clear();
        }

        public object CreateNamed(string name)
        {
            return new ni.utils.bits.Bits();
        }

        public object Create()
        {
            return new ni.utils.bits.Bits();
        }

        public string GetKey()
        {
            return string.Empty;
        }
    }
}
