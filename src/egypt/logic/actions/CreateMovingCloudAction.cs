/*
 * Moves an entity around a closed loop of path points read from its dots, and freezes workers
 * whose bounds overlap it. The path is made of dots tagged "point0", "point1" and so on, up to the
 * first missing index. move tweens the entity to one point at a time, and each tween's completion
 * starts the next. A repeating job compares worker bounds with the cloud's bounds. Overlapping
 * workers get a zero-speed position provider and their default animation; the rest get back the
 * provider and sequence saved on their blackboard. A destroy handler on the cloud stops the job
 * and unfreezes all workers.
 */
using ni;
using ni.game;
using ni.game.logic.actions;
using ni.game.based;
using ni.game.logic.features;
using ni.utils;
using ni.utils.str;
using ni.serialization;
using ni.game.logic;
using ni.utils.math;
using ni.game.logic.workqueue;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Alignments;
using Effects;
using System;
using System.Collections.Generic;
using ni.events;
using ni.game.spots;
using ni.utils.calc;
using ScreenEvents;
using UnityEngine;
using ni.animation.mesh;
using ni.game.units;
using egypt.ui;

namespace egypt.logic.actions
{
    public class CreateMovingCloudAction : ActionBase
    {
        static readonly Str str_movingCloudActionTween = Str.create("movingCloudActionTween");
        static readonly Str str_movingCloudActionSavedDelegate = Str.create("movingCloudActionSavedDelegate");
        static readonly Str str_movingCloudActionSavedSequence = Str.create("movingCloudActionSavedSequence");

        public CreateMovingCloudAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new CreateMovingCloudAction();
        }
        
        public override void process(FeatureBase feature, Entity entity, Callback complete)
        {
            // The entity is checked only after the base call, and every early return still calls
            // complete.
            base.process(feature, entity, complete);

            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            //Get logic feature.
            DotRegistry logicComponent = entity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);

            if(logicComponent == null)
            {
                complete();
                return;
            }

            // Both are reset, so running the action again rebuilds the path from scratch.
            myCurrentPathPointIndex = 0;
            myPathList.Clear();

            int pathPointType = 0;

            ComponentList<Dot> dots = logicComponent.GetDots();

            Dot curDot = getPathDot(dots, pathPointType);

            // Points are collected in index order until a number is missing; with point0, point1
            // and point3 only the first two are used.
            while (curDot != null)
            {
                myPathList.Add(DotRegistry.ComputeDotPosition(entity, curDot, null, false));

                ++pathPointType;
                curDot = getPathDot(dots, pathPointType);
            }

            // A loop needs at least two points, so fewer leave the cloud still.
            if(myPathList.Count < 2)
            {
                complete();
                return;
            }

            //Move cloud.
            move(entity);
            
            //Freeze all workers around the area.
            TransformComponent cloudTDC = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            // Computed once; only its center is moved on each check below.
            Bounds cloudBounds = cloudTDC.getBaseObject().calculateMaxAABB();

            // Overlap is checked every 100 ms, freezing workers under the cloud and releasing the
            // ones that have left. The check of an earlier run stops first.
            GameContext.SecondaryTicker.Cancel(myWorkersFreezeJob);
            myWorkersFreezeJob = GameContext.SecondaryTicker.Add(100, delegate {

                // Only workers that are out of base are checked or released.
                HashSet<Entity> workersSet = UnitWorkQueue.getWorkersOutOfBaseSet(SystemStrings.str_worker);
                
                foreach (Entity workerEntity in workersSet)
                {
                    //Get worker's bounds.
                    TransformComponent tdc = workerEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

                    Bounds workerBounds = tdc.getBaseObject().calculateMaxAABB();

                    //Apparently they are calculated in local coordinates.
                    workerBounds.center = tdc.getPosition();
                    // Both centers are set to current positions before the overlap test.
                    cloudBounds.center = cloudTDC.getPosition();

                    if (workerBounds.Intersects(cloudBounds))
                    {
                        freezeWorker(workerEntity);
                    }
                    else
                    {
                        unfreezeWorker(workerEntity);
                    }
                }
            }, "WorkersFreezeAndUnfreezeJob", true);

            // Without this handler, frozen workers would keep their zero-speed provider after the
            // cloud is gone.
            cloudTDC.getBaseObject().addDestroyHandler( delegate
            {
                //Cancel freezing.
                GameContext.SecondaryTicker.Cancel(myWorkersFreezeJob);

                //Unfreeze all workers.
                HashSet<Entity> workersSet = UnitWorkQueue.getWorkersOutOfBaseSet(SystemStrings.str_worker);

                foreach (Entity workerEntity in workersSet)
                {
                    unfreezeWorker(workerEntity);
                }
            });

            complete();
        }

        /// <summary>
        /// A saved delegate on the blackboard marks a worker as already frozen, so repeated calls
        /// from the 100 ms check don't overwrite the saved original with the zero provider.
        /// </summary>
        void freezeWorker(Entity worker)
        {
            FloatGetter movingSolution = (FloatGetter)EntityUtils.getObjectFromBlackboard(worker, str_movingCloudActionSavedDelegate);

            //If saved delegate isn't defined - it means that this worker wasn't freezed yet.
            if (movingSolution == null)
            {
                //Save current delegate.
                PositionProvider mc = worker.GetComponent<PositionProvider>(PositionProvider.TypeIndex);

                EntityUtils.setBlackboardValue(worker, str_movingCloudActionSavedDelegate, mc.provider);

                //Freeze worker.
                mc.provider = delegate { return 0f; };

                //Save current sequence.
                MeshAnimationState meshAnimator = worker.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                EntityUtils.setBlackboardValue(worker, str_movingCloudActionSavedSequence, meshAnimator.meshAnimator.getCurrentSequenceIndex());

                //Set default sequence.
                meshAnimator.meshAnimator.setSequence(meshAnimator.meshAnimator.getDefaultSequence());
            }
        }

        /// <summary>
        /// The provider and the sequence are restored and cleared separately, so a worker that was
        /// never frozen is left unchanged.
        /// </summary>
        void unfreezeWorker(Entity worker)
        {
            //Return the default delegate.
            FloatGetter movingSolution = (FloatGetter)EntityUtils.getObjectFromBlackboard(worker, str_movingCloudActionSavedDelegate);

            if (movingSolution != null)
            {
                PositionProvider mc = worker.GetComponent<PositionProvider>(PositionProvider.TypeIndex);
                mc.provider = movingSolution;

                EntityUtils.setBlackboardValue(worker, str_movingCloudActionSavedDelegate, null);
            }

            //Return the default sequence.
            object sequence = EntityUtils.getObjectFromBlackboard(worker, str_movingCloudActionSavedSequence);

            if (sequence != null)
            {
                MeshAnimationState meshAnimator = worker.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                meshAnimator.meshAnimator.setSequence((int)sequence);

                EntityUtils.setBlackboardValue(worker, str_movingCloudActionSavedSequence, null);
            }
        }

        /// <summary>
        /// Linear search for the dot whose data equals "point" followed by the index, for example
        /// "point2" for index 2; gives null when there is none.
        /// </summary>
        Dot getPathDot(ComponentList<Dot> dots, int index)
        {
            for (int i = 0; i < dots.GetCount(); ++i)
            {
                Dot dot = dots.GetAt(i);
                if (dot.myData == Str.create("point" + index))
                {
                    return dot;
                }
            }

            return null;
        }

        /// <summary>
        /// Tweens the entity from its current position to the current path point. On completion it
        /// advances the index and calls itself, so the cloud loops until its tween is removed.
        /// </summary>
        void move(Entity entity)
        {
            // Wrapping to 0 after the last point closes the loop back to point0.
            if (myCurrentPathPointIndex >= myPathList.Count)
            {
                myCurrentPathPointIndex = 0;
            }

            // Removes the previous leg's tween so that only one move tween is active.
            TweenManager.Remove(myMovingTween);

            //Get transformDataComponent
            TransformComponent tdc = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

            Vector3 from = tdc.getPosition();
            Vector3 to = myPathList[myCurrentPathPointIndex];

            //Calculate tween duration.
            float dur = (to - from).magnitude / cloudRunSpeed;

            myMovingTween = EffectFactory.MoveDataEffect(entity, from, to, true, dur, EaseCurves3.Calculate);

            myMovingTween.SetOnComplete(delegate ()
            {
                ++myCurrentPathPointIndex;
                move(entity);
            });

            EntityUtils.addTweenToTweenComponent(entity, str_movingCloudActionTween, myMovingTween);
            TweenManager.Add(myMovingTween);
        }

        const float cloudRunSpeed = 1;

        int myCurrentPathPointIndex = 0;

        Tween myMovingTween;

        List<Vector3> myPathList = new List<Vector3>();

        Job myWorkersFreezeJob;
    }
}
