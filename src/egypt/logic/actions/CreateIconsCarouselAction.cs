/*
 * Cycles a small icon above a building owner, showing resources that the building's menu features
 * supply but that the game currently has too little of. process finds the owner on the entity's
 * blackboard and registers event listeners that pause or restart the cycle. It then builds a
 * background object and an icon object under the owner and starts the first cycle. Each cycle
 * waits a randomized delay, rebuilds the icon list, pops one icon in, and fades it out after 3000.
 * The end of the fade advances to the next icon and schedules the following cycle. Destroy
 * handlers remove the listeners and cancel the jobs.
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
    public class CreateIconsCarouselAction : ActionBase
    {
        public CreateIconsCarouselAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new CreateIconsCarouselAction();
        }

        /// <summary>
        /// Rebuilds myIconsToShow in two passes: first from the work costs of existing entities,
        /// then from unfinished collect tasks. An icon is added only when its resource maps to a
        /// menu feature, is not yet listed, and the current game variable is below the required
        /// amount.
        /// </summary>
        void updateIconsToShowList()
        {
            myIconsToShow.Clear();

            // Only entities that have both a MeshAnimationState and an EntityNameIndex component
            // are scanned.
            ComponentList<EntityBase> entities = GameContext.ParticlePool.GetEntities(GameContext.ParticlePool.GetAspect(typeof(MeshAnimationState), typeof(EntityNameIndex)).copy());

            for (int i = 0, len = entities.GetCount(); i < len; ++i)
            {
                EntityBase entity = entities.GetAt(i);

                // Entities still being built, or already marked in the work queue, are not asking
                // for resources yet.
                if (EntityUtils.isUnderConstruction(entity))
                    continue;

                if (ni.game.logic.workqueue.UnitWorkQueue.isEntityMarked(entity.getEntity()))
                    continue;

                MeshAnimationState renderComponent = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                
                if (renderComponent == null)
                    continue;

                ActorWorkFeature workFeature = EntityUtils.getActorWorkFeature(entity);

                if (workFeature == null)
                    continue;

                //Collect resource variables.
                List<CalcVarBase> workCost = workFeature.getCost();
                // Each cost entry names a resource variable and the amount the work needs.
                for (int resIndex = 0; resIndex < workCost.Count; ++resIndex)
                {
                    CalcVarBase resourceVar = workCost[resIndex];

                    // A resource no menu feature returns gives -1 here and is skipped.
                    int resFeatureIndex = myMenuFeaturesResourceNames.IndexOf(resourceVar.getName());

                    if (resFeatureIndex < 0)
                        continue;

                    Str iconName = myMenuFeatures[resFeatureIndex].getIconName();

                    if (myIconsToShow.Contains(iconName))
                        continue;

                    // For example, a cost of 10 with the game variable at 4 adds the icon, because
                    // 4 < 10; at 10 or more the resource is already covered.
                    if (TypeConvert.asInt(GameContext.GameLogic.getVariable(resourceVar.getName()).getValue()) >= TypeConvert.asInt(resourceVar.getValue()))
                        continue;

                    myIconsToShow.Add(iconName);                
                }
            }

            //Collect icons from tasks.
            if (myIconsToShow.Count < myMenuFeaturesResourceNames.Count)
            { 
                // Tasks are scanned only while the list holds fewer icons than there are resource
                // names, so a full list skips this pass.
                EgyptLevel level = (EgyptLevel)LevelObject.getLevelObject();

                int tasksCount = level.getTasksCount();

                for(int i = 0; i < tasksCount; ++i )
                {
                    Task t = level.getTask(i);

                    if (t.isComplete())
                        continue;

                    // Only tasks whose name starts with "collect" and whose first sub-condition
                    // uses ">=" count; any further sub-conditions are never examined.
                    if (!t.getTaskName().StartsWith("collect"))
                        continue;

                    ICalcCondition subCondition = t.getSubCondition(0);

                    if (subCondition.getOp() != ">=")
                        continue;

                    Str taskResourceName = subCondition.getCalcVar().getName();

                    int resFeatureIndex = myMenuFeaturesResourceNames.IndexOf(taskResourceName);

                    if (resFeatureIndex < 0)
                        continue;

                    Str iconName = myMenuFeatures[resFeatureIndex].getIconName();

                    if (myIconsToShow.Contains(iconName))
                        continue;

                    // Same deficit test as for work costs, but the required amount is the task's
                    // target value.
                    if (TypeConvert.asInt(GameContext.GameLogic.getVariable(taskResourceName).getValue()) >= TypeConvert.asInt(subCondition.getValue()))
                        continue;
                    
                    myIconsToShow.Add(iconName);
                    
                }
            }
        }

        /// <summary>
        /// Builds a list index-aligned with myMenuFeatures. Each feature is mapped to the name of
        /// the first variable changed by the changeVariables action of its returned-to-base
        /// feature.
        /// </summary>
        void createMenuFeaturesResorceNames()
        {
            myMenuFeaturesResourceNames = new List<Str>(myMenuFeatures.Count);

            for(int i = 0; i < myMenuFeatures.Count; ++i)
            {
                Str resourceVarName = Str.Empty;

                ActorWorkFeature returnedBuildToBaseWorkFeature = myMenuFeatures[i] as ActorWorkFeature;

                if (returnedBuildToBaseWorkFeature != null)
                {
                    FeatureBase featureToBaseActionContainerFeature = returnedBuildToBaseWorkFeature.getReturnedToBaseFeature();

                    if (featureToBaseActionContainerFeature != null)
                    {
                        // The cast below assumes any action found under this type string is a
                        // ChangeVariablesAction; only its first variable is used.
                        ActionBase featureToBaseAction = featureToBaseActionContainerFeature.getActionByType( SystemStrings.str_changeVariables );

                        if (featureToBaseAction != null)
                        {
                            List<CalcVarBase> variablesVars = ((ChangeVariablesAction)featureToBaseAction).myVariables;

                            resourceVarName = variablesVars[0].getName();
                        }
                    }
                }

                // Str.Empty is added for features that don't fit the pattern, so that indexes stay
                // aligned with myMenuFeatures.
                myMenuFeaturesResourceNames.Add(resourceVarName);
            }
        }

        /// <summary>
        /// Wires the carousel to the entity and its building owner and calls complete right away.
        /// The cycle then keeps running on its own jobs and listeners.
        /// </summary>
        public override void process( FeatureBase feature, Entity entity, Callback complete )
        {
            // A null or dead entity, or one without a building owner, gets no carousel; complete
            // is still called below.
            if (entity != null && entity.isAlive())
            {
                //buildingOwner
                Entity buildingOwner = EntityUtils.getObjectFromBlackboard(entity, str_buildingOwner) as Entity;

                if (buildingOwner != null)
                {
                    //Create events listeners.
                    IListenerHolder showFeaturesMenuListenerHolder = GameContext.Events.registerListener<FeaturesMenuEvent>(
                        delegate (FeaturesMenuEvent evt)
                        {
                            // Opening the features menu for this entity hides the icon; closing it
                            // restarts the cycle.
                            if (evt.myEntity == entity)
                            {
                                if (evt.myIsShow)
                                {
                                    cancelIconsShow();
                                }
                                else
                                {
                                    startIconsShow(buildingOwner);
                                }
                            }
                        });

                    IListenerHolder beforeWorkOnItemEventListenerHolder = GameContext.Events.registerListener<BeforeWorkOnItemEvent>(
                       delegate (BeforeWorkOnItemEvent evt)
                       {
                           if (evt.myEntity == entity)
                           {
                               // myIsUnderWork makes canBeShown fail, which blocks any cycle
                               // already scheduled until a finish or cancel event clears it.
                               myIsUnderWork = true;
                               cancelIconsShow();
                           }
                       });

                    IListenerHolder finishWorkOnItemEventListenerHolder = GameContext.Events.registerListener<FinishWorkOnItemEvent>(
                        delegate (FinishWorkOnItemEvent evt)
                        {
                            if (evt.myEntity == entity)
                            {
                                myIsUnderWork = false;
                                startIconsShow(buildingOwner);
                            }
                        });

                    IListenerHolder cancelWorkOnItemEventListenerHolder = GameContext.Events.registerListener<CancelWorkOnItemEvent>(
                        delegate (CancelWorkOnItemEvent evt)
                        {
                            if (evt.myEntity == entity)
                            {
                                myIsUnderWork = false;
                                startIconsShow(buildingOwner);
                            }
                        });

                    // Unlike the other listeners, this one is not filtered by entity, so a pause
                    // stops or restarts every carousel based on ClickBlocker alone.
                    IListenerHolder gameplayPauseEventListenerHolder = GameContext.Events.registerListener<GameplayPauseEvent>(
                        delegate (GameplayPauseEvent evt)
                        {
                            if (ClickBlocker.isActive())
                            {
                                cancelIconsShow();
                            }
                            else
                            {
                                startIconsShow(buildingOwner);
                            }
                        });

                    // Shared cleanup that is registered on the owner, the background and the icon,
                    // so it runs when any of them is destroyed.
                    HookHandler onDestroyHandler = delegate ()
                    {
                        //Destroy event listeners.
                        showFeaturesMenuListenerHolder.unlisten();
                        beforeWorkOnItemEventListenerHolder.unlisten();
                        finishWorkOnItemEventListenerHolder.unlisten();
                        cancelWorkOnItemEventListenerHolder.unlisten();
                        gameplayPauseEventListenerHolder.unlisten();

                        //Stop jobs.
                        cancelAllJobs();
                    };

                    BaseObject buildingOwnerObj = buildingOwner.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject();
                    buildingOwnerObj.addDestroyHandler(onDestroyHandler);

                    //Get features menu feature.
                    FeatureCallbacks buildingComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
                    // getFeature may give null, in which case no icon objects are created and
                    // canBeShown stays false.
                    FeaturesMenuFeature featuresMenuFeature = (FeaturesMenuFeature)buildingComponent.descriptor.getFeature(SystemStrings.str_featuresMenu);

                    if (featuresMenuFeature != null)
                    {
                        //Get valid for upgrades features.
                        myMenuFeatures = featuresMenuFeature.getValidFeatures();

                        //If there are icons
                        if (myMenuFeatures.Count > 0)
                        {
                            // The resource names must exist before the first cycle, because
                            // updateIconsToShowList indexes into them.
                            createMenuFeaturesResorceNames();

                            //Create icon background.
                            myIconBackground = BaseObject.createObject<MeshAnimatorObject>();
                            myIconBackground.addDestroyHandler(onDestroyHandler);

                            myIconBackground.setMesh(str_iconBackgroundResource);
                            myIconBackground.name = "iconBackground";

                            buildingOwnerObj.addChild(myIconBackground);

                            // The background stays hidden until a cycle has an icon to show.
                            myIconBackground.setActive(false);
                            myIconBackground.transform.localPosition = myIconBackgroundLocalPosition;
                            // The position is written both to the Unity transform and to the data
                            // component, keeping the two in step.
                            myIconBackground.TransformDataComponent.setPosition(myIconBackgroundLocalPosition);

                            //Create icon.
                            myIcon = BaseObject.createObject<MeshAnimatorObject>();
                            myIcon.addDestroyHandler(onDestroyHandler);

                            myIcon.name = "icon";

                            // The icon is a child of the background, so the background's scale and
                            // fade tweens carry the icon with them.
                            myIconBackground.addChild(myIcon);

                            myIcon.transform.localPosition = myIconLocalPosition;
                            myIcon.TransformDataComponent.setPosition(myIconLocalPosition);

                            myIcon.transform.localScale = myIconLocalScale;
                            myIcon.TransformDataComponent.setScale(myIconLocalScale.x, myIconLocalScale.y);

                            //Start icons.
                            startIconsShow(buildingOwner);  
                        }
                    }
                }
            }

            // Reached on every path, so the action never holds up its caller.
            complete();
        }
        
        /// <summary>
        /// Stops every job outright; unlike cancelIconsShow, it does not run pending hide jobs
        /// first.
        /// </summary>
        void cancelAllJobs()
        {
            //Stop all active jobs.
            GameContext.SecondaryTicker.Cancel(myShowJob);
            GameContext.SecondaryTicker.Cancel(myHideIconJob);
            GameContext.SecondaryTicker.Cancel(myHideBackJob);
        }

        /// <summary>
        /// Pending hide jobs are run at once before being cancelled so their fade tweens start
        /// rather than leaving an icon stuck on screen; hide jobs that have already run are left
        /// alone.
        /// </summary>
        void cancelIconsShow()
        {
            GameContext.SecondaryTicker.Cancel(myShowJob);

            if (myHideIconJob != null && !myHideIconJob.IsFinished)
            {
                myHideIconJob.Run();
                GameContext.SecondaryTicker.Cancel(myHideIconJob);
                myHideIconJob = null;
            }

            if (myHideBackJob != null && !myHideBackJob.IsFinished)
            {
                myHideBackJob.Run();
                GameContext.SecondaryTicker.Cancel(myHideBackJob);
                myHideBackJob = null;
            }
        }

        /// <summary>
        /// Nothing is shown while work is in progress, nor on a building that got no icons.
        /// </summary>
        bool canBeShown()
        {
            return !myIsUnderWork && myIcon != null;
        }

        /// <summary>
        /// Schedules one show cycle for the owner. Each cycle ends by calling this method again,
        /// either after a 2000 retry or from the background fade's completion, so the carousel
        /// loops until it is cancelled or destroyed.
        /// </summary>
        void startIconsShow(Entity buildingOwner)
        {
            if (!canBeShown())
            {
                return;
            }

            // Cancelling first keeps at most one pending show job, even when several events
            // restart the cycle.
            GameContext.SecondaryTicker.Cancel(myShowJob);

            myShowJob = GameContext.SecondaryTicker.Add(NIMathUtils.randomNormal(5000, 7000), delegate ()
            {
                // State may have changed during the delay, so the check is repeated and a retry is
                // scheduled instead of showing.
                if (!canBeShown())
                {
                    GameContext.SecondaryTicker.Cancel(myShowJob);
                    myShowJob = GameContext.SecondaryTicker.Add(2000, delegate ()
                    {
                        startIconsShow(buildingOwner);
                    }, "StartIconsShowJob");

                    return;
                }

                //Get icons to show.
                updateIconsToShowList();
                
                // With nothing to show, the resources are polled again after 2000.
                if (myIconsToShow.Count == 0)
                {
                    GameContext.SecondaryTicker.Cancel(myShowJob);
                    myShowJob = GameContext.SecondaryTicker.Add(2000, delegate ()
                    {
                        startIconsShow(buildingOwner);
                    }, "StartIconsShowJob");

                    return;
                }        

                // The index survives list rebuilds and is wrapped here; for example, index 3 with
                // 2 icons restarts at 0.
                if (myCurrentIndex >= myIconsToShow.Count)
                    myCurrentIndex = 0;

                myIcon.setMesh( EgyptUIHelper.getCustomSmallIconName(myIconsToShow[myCurrentIndex]) );
                // The alpha is reset to 1 because the previous cycle's hide tween faded it to 0.
                myIcon.myMeshAnimator.rendererHolder.setHSBA(new Vector4(0, 0, 0, 1));
                myIconBackground.myMeshAnimator.rendererHolder.setHSBA(new Vector4(0, 0, 0, 1));

                myIconBackground.setActive(true);

                // Each tween is created and registered on the owner once, then reused through
                // Reset on later cycles.
                if (myShowIconTween == null)
                {
                    myShowIconTween = EffectFactory.ScaleXYDelayEffect(myIconBackground.transform, true, 0.5f);
                    EntityUtils.addTweenToTweenComponent(buildingOwner, Str.create("showIconTween"), myShowIconTween);
                }

                myShowIconTween.Reset();
                TweenManager.Add(myShowIconTween);        

                //Hide icon anim (white to colored icon).
                myHideIconJob = GameContext.SecondaryTicker.Add(3000, delegate ()
                {
                    if (myHideIconTween == null)
                    {
                        // The tween's value is written into the alpha channel only; the other
                        // three channels are kept.
                        myHideIconTween = new FloatTween(0.5f, 1f, 0f, EaseCurves2.EaseInOut,
                            delegate (object value)
                            {
                                Vector4 color = myIcon.myMeshAnimator.rendererHolder.getHSBA();
                                myIcon.myMeshAnimator.rendererHolder.setHSBA(new Vector4(color.x, color.y, color.z, (float)value));
                            }, true);

                        EntityUtils.addTweenToTweenComponent(buildingOwner, Str.create("hideIconTween"), myHideIconTween);
                    }

                    myHideIconTween.Reset();
                    TweenManager.Add(myHideIconTween);
                }, "HideIconJob");

                //Hide icon background anim.
                myHideBackJob = GameContext.SecondaryTicker.Add(3000, delegate ()
                {
                    if (myHideBackTween == null)
                    {
                        myHideBackTween = EffectFactory.FadeOutEffect(myIconBackground.getEntity(), true);
                        EntityUtils.addTweenToTweenComponent(buildingOwner, Str.create("hideIconBackTween"), myHideBackTween);
                        // The fade end closes the cycle: it hides the background, moves to the
                        // next icon, drops the icon tween and schedules the next cycle.
                        myHideBackTween.SetOnComplete(delegate ()
                         {
                             myIconBackground.setActive(false);

                             ++myCurrentIndex;

                             TweenManager.Remove(myHideIconTween);

                             startIconsShow(buildingOwner);
                         });
                    }

                    myHideBackTween.Reset();
                    TweenManager.Add(myHideBackTween);
                }, "HideBackJob");
            }, "ShowJob");
        }
        
        static readonly Str str_iconBackgroundResource = Str.create("messagebg4");

        static readonly Vector3 myIconLocalPosition = new Vector3(0, 0.08f, -0.01f);
        static readonly Vector3 myIconLocalScale = new Vector3(1, 1, 1);
        /// <summary>
        /// The large negative z, in the owner's local space, differs from the icon's small offset
        /// within the background.
        /// </summary>
        static readonly Vector3 myIconBackgroundLocalPosition = new Vector3(0.29f, 1.22f, -400f);

        static readonly Str str_buildingOwner = Str.create("buildingOwner");
        
        /// <summary>
        /// Index into myIconsToShow of the next icon; it is advanced only when a background fade
        /// completes.
        /// </summary>
        int myCurrentIndex = 0;

        /// <summary>
        /// Null until process builds the icon objects; canBeShown uses this to tell whether the
        /// carousel was set up.
        /// </summary>
        MeshAnimatorObject myIcon;
        MeshAnimatorObject myIconBackground;

        /// <summary>
        /// Rebuilt on every cycle by updateIconsToShowList.
        /// </summary>
        List<Str> myIconsToShow = new List<Str>();
        List<FeatureBase> myMenuFeatures;
        /// <summary>
        /// Parallel to myMenuFeatures: entry i is the resource variable name of feature i, or
        /// Str.Empty.
        /// </summary>
        List<Str> myMenuFeaturesResourceNames;

        Job myShowJob;
        Job myHideBackJob;
        Job myHideIconJob;

        Tween myShowIconTween;
        Tween myHideBackTween;
        Tween myHideIconTween;

        /// <summary>
        /// True between BeforeWorkOnItemEvent and FinishWorkOnItemEvent or CancelWorkOnItemEvent
        /// for this entity.
        /// </summary>
        bool myIsUnderWork;
    }
}
