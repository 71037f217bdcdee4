/*
 * Runs a production timer on a building entity, driven by how many workers have arrived there.
 * Reaching the base worker cost starts a repeating timer that runs the base actions. Reaching base
 * plus upgrade cost hands upgradeCoeff to the running timer and switches its completion to the
 * upgrade actions, and losing workers reverses these steps. loadFromJson reads costs, times and
 * action lists, and bind registers global event listeners per entity for arrivals, removals,
 * failed queue requests and worker-count changes. Per-entity state (count, arrived list, tooltip,
 * sleep indicator, work requests) lives on the entity's WorkDataComponent blackboard, while cost
 * tables and action lists are shared by every entity bound to the instance.
 */
using System;
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using egypt;
using egypt.ui;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.gameresources;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.manuscript;
using ni.ui;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;
using egypt.logic.components;



namespace egypt.logic.features
{
    public class StationedProductionFeature : FeatureBase
    {
        /// <summary>
        /// Run by the timer's completion callback once the base crew is present; also searched by
        /// getProducedItemRole.
        /// </summary>
        private readonly ActionList<ActionBase> myBaseActions = new ActionList<ActionBase>(8);
        /// <summary>
        /// Used only when the JSON baseTime has no '$' prefix; myUpgradeTime works the same way for
        /// upgradeTime.
        /// </summary>
        private int myBaseTime = 1;
        private Str mySleepIndicator;
        /// <summary>
        /// Replace the base actions as the timer's completion work once the full upgrade crew has
        /// arrived.
        /// </summary>
        private readonly ActionList<ActionBase> myUpgradeActions = new ActionList<ActionBase>(8);
        /// <summary>
        /// Holds the game variable name from a "$name" baseTime; when set, baseTime reads that
        /// variable on every access.
        /// </summary>
        private Str myBaseTimeVarName;
        /// <summary>
        /// Dot name on the entity where bind places the worker icons tooltip.
        /// </summary>
        private Str myIconDot = Str.Empty;
        private Str myUpgradeTimeVarName;

        private int myUpgradeTime = 1;

        /// <summary>
        /// The four base-cost fields are filled together by loadActorCostFromJson. They hold roles
        /// in first-seen order, the summed actorsAmount per role, one ActorData per required actor,
        /// and the grand total. The upgrade fields below follow the same shape.
        /// </summary>
        public List<Str> myBaseActorCostRoles = new List<Str>();
        public Dictionary<Str, int> myBaseActorCostCounts = new Dictionary<Str, int>();
		public Dictionary<Str, List<ActorData>> myBaseActorCostData = new Dictionary<Str, List<ActorData>>();
		public int myBaseActorCostTotalCount;

		public List<Str> myUpgradeActorCostRoles = new List<Str>();
        public Dictionary<Str, int> myUpgradeActorCostCounts = new Dictionary<Str, int>();
		public Dictionary<Str, List<ActorData>> myUpgradeActorCostData = new Dictionary<Str, List<ActorData>>();
		public int myUpgradeActorCostTotalCount;

		/// <summary>
		/// Starts as "worker"; nothing in this feature's loading changes it.
		/// </summary>
		public Str myActorRole= Str.create("worker");

		public Str actorRole { get{ return myActorRole; } }

		public int baseActorCost { get { return myBaseActorCostTotalCount; } }
        public int upgradeActorCost { get { return myUpgradeActorCostTotalCount; } }
        /// <summary>
        /// Ratio of base to upgrade time; baseTime 10 and upgradeTime 4 give 2.5. It is handed to
        /// the timer when the upgrade crew is complete, and its reciprocal 0.4 when one upgrade
        /// worker leaves.
        /// </summary>
        public float upgradeCoeff { get { return baseTime / (float)upgradeTime; } }
        public int baseTime
        {
            get
            {
                // Both time getters convert the game variable with TypeConvert.asInt.
                return Str.isNullOrEmpty(myBaseTimeVarName) ? myBaseTime : TypeConvert.asInt(GameContext.GameLogic.getVariableValue(myBaseTimeVarName));
            }
        }

        public int upgradeTime
        {
            get
            {
                return Str.isNullOrEmpty(myUpgradeTimeVarName) ? myUpgradeTime : TypeConvert.asInt(GameContext.GameLogic.getVariableValue(myUpgradeTimeVarName));
            }
        }

        /// <summary>
        /// Fixed z given to the tooltip in bind, replacing the dot's z.
        /// </summary>
        private static readonly int iconZPosition = 660;
        private static readonly Str str_sleepIndicator = Str.create("sleepIndicator");

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myIconDot = json.getStr("iconDot");
            mySleepIndicator = json.getStr("sleepIndicator");
            
            // Missing cost arrays leave the totals at 0. With a base total of 0 the count after an
            // arrival is at least 1, so addActorToProduction never reaches the branch that starts
            // the timer.
            JsonSerializer.Array baseActorsCostArray = json.getArray("baseActorsCost");
            if (baseActorsCostArray != null)
            {
               	loadActorCostFromJson(baseActorsCostArray, myBaseActorCostRoles, myBaseActorCostCounts, myBaseActorCostData, out myBaseActorCostTotalCount);
            }

            JsonSerializer.Array upgradeActorsCostArray = json.getArray("upgradeActorsCost");
			if (upgradeActorsCostArray != null)
			{
				loadActorCostFromJson(upgradeActorsCostArray, myUpgradeActorCostRoles, myUpgradeActorCostCounts, myUpgradeActorCostData, out myUpgradeActorCostTotalCount);
			}

			// A value like "$prodTime" stores the variable name "prodTime" and leaves myBaseTime
			// at 1. Any other value, including a missing key read as empty, falls back to
			// json.getInt("baseTime").
			var baseTimeStart = json.getString("baseTime", string.Empty);
            if (baseTimeStart.StartsWith("$"))
            {
                myBaseTimeVarName = Str.create(baseTimeStart.Substring(1));
            }
            else
            {
                myBaseTime = json.getInt("baseTime");
            }

            var upgradeTimeStart = json.getString("upgradeTime", string.Empty);
            if (upgradeTimeStart.StartsWith("$"))
            {
                myUpgradeTimeVarName = Str.create(upgradeTimeStart.Substring(1));
            }
            else
            {
                myUpgradeTime = json.getInt("upgradeTime");
            }

            // Actions are built by ActionFabric and kept in array order.
            JsonSerializer.Array baseActionArray = json.getArray("baseActions");
            if (baseActionArray != null)
            {
                for (int i = 0; i < baseActionArray.size(); i++)
                {
                    JsonSerializer actionJson = baseActionArray.getItem(i);
                    myBaseActions.Add(ActionFabric.loadFromJson(actionJson));
                }
            }

            baseActionArray = json.getArray("upgradeActions");
            if (baseActionArray != null)
            {
                for (int i = 0; i < baseActionArray.size(); i++)
                {
                    JsonSerializer actionJson = baseActionArray.getItem(i);
                    myUpgradeActions.Add(ActionFabric.loadFromJson(actionJson));
                }
            }

            // Stored in a field declared in FeatureBase.
            myTimerProgressBarCondition = json.getStr("progressBarCondition");

        }

        /// <summary>
        /// Sets up per-entity state and four global listeners, each comparing the event's entity
        /// with the bound one. The closures capture entity, blackboard and tooltip, so one feature
        /// instance can serve several entities, each counting on its own blackboard.
        /// </summary>
        public override void bind(Entity entity)
        {
            base.bind(entity);

            // The tooltip sits at the iconDot position with z fixed at iconZPosition and is stored
            // on the blackboard under str_workerIconsTooltip.
            var myWorkerIconsTooltip = WorkerIconsTooltip.getWorkerIconsTooltip();
            var iconPos = DotRegistry.GetDotPosition(entity, myIconDot);
            myWorkerIconsTooltip.transform.position = new Vector3(iconPos.x, iconPos.y, iconZPosition);
            FeatureCallbacks unbindComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

            blackboardComponent.data.Put(EgyptStrings.str_workerIconsTooltip, myWorkerIconsTooltip);
            // Must run before any arrival or removal event for this entity. Both handlers unbox
            // the count from the blackboard as an int, and the arrival handler appends to the
            // stored list.
            initBlackboardValues(blackboardComponent);

            IListenerHolder startListener = null;
            startListener = GameContext.Events.registerListener<WorkerArrivedEvent>((WorkerArrivedEvent evt) =>
            {
                if (evt.myTarget == entity)
                {
                    // The count is updated before the actor data lookup, so the timer may already
                    // have started for this arrival.
                    addActorToProduction(entity, evt.myWorker, blackboardComponent, myWorkerIconsTooltip);
                    var role  = EntityUtils.getRole(evt.myWorker);
					// A role not listed in baseActorsCost is looked up in upgradeActorsCost; a role
					// listed in neither gets no actor data.
					List<ActorData> actorsData;
					if (!myBaseActorCostData.TryGetValue(role, out actorsData))
					{
						myUpgradeActorCostData.TryGetValue(role, out actorsData);
					}
                    if(actorsData != null && actorsData.Count > 0)
                    {
                        // Only the first ActorData of the role is used, even when several cost
                        // entries share that role.
                        var actorData = actorsData[0];
                        var currentWorkerBlackboard = evt.myWorker.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                        // Work and finish sequences go to the worker's own blackboard. The finish
                        // sequence is also written as a string to the event's blackboard, with a
                        // flag that is true only when myResult equals str_bagResult.
                        currentWorkerBlackboard.data.Put(SystemStrings.str_actorSequenceOnWork, actorData.myActorSequence);
						currentWorkerBlackboard.data.Put(SystemStrings.str_actorSequenceOnFinish, actorData.myActorSequenceOnFinish);
                        evt.myBlackboard.setStringVar(SystemStrings.str_actorSequenceOnFinish, actorData.myActorSequenceOnFinish.String);
                        evt.myBlackboard.setBoolVar(SystemStrings.str_actorBagOnFinish, actorData.myResult == SystemStrings.str_bagResult);
                        // myDotsResult is a static buffer shared by every instance, so it is
                        // cleared before each load. Every dot found under the interaction dot name
                        // is then enabled on the target.
                        myDotsResult.Clear();
                        DotRegistry.LoadDotsByName(evt.myTarget, actorData.myInteractionDot, myDotsResult);
                        var dotRegistry = evt.myTarget.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
                        for (int i = 0; i < myDotsResult.GetCount(); i++)
                        {
                            dotRegistry.EnableDot(myDotsResult[i].myId);
                        }
                    }
                }
            });

            IListenerHolder stopListener = null;
            stopListener = GameContext.Events.registerListener<RemoveActorStationedProductionEvent>((RemoveActorStationedProductionEvent evt) =>
            {
                if (evt.myEntity == entity)
                {
                    removeActorFromProduction(entity, blackboardComponent, myWorkerIconsTooltip);
                }
            });

            IListenerHolder cantDoListener = null;
            cantDoListener = GameContext.Events.registerListener<CantDoActionsEvent>((CantDoActionsEvent evt) =>
            {
                // Only failures tied to a queue request are handled. The request is matched by
                // reference against the upgrade and base requests stored on this entity's
                // blackboard, and both checks run independently.
                if (evt.myAddEntityToQueueEvent != null)
                {
                    var entityToQueueEvent = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_upgradeStationWorkRequest);
                    if (entityToQueueEvent != null && evt.myAddEntityToQueueEvent == entityToQueueEvent)
                    {
                        // A failed upgrade request releases each upgrade role's worker count and
                        // resets the icons to the base total. A failed base request below releases
                        // the base counts and clears the icons to 0.
                        for (int i = 0; i < myUpgradeActorCostRoles.Count; i++)
                        {
                             UnitWorkQueue.unlockWorkers(myUpgradeActorCostRoles[i], myUpgradeActorCostCounts[myUpgradeActorCostRoles[i]]);
                        }

                        myWorkerIconsTooltip.setIconsCount(myBaseActorCostTotalCount);
                    }
                    entityToQueueEvent = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_baseStationWorkRequest);
                    if (entityToQueueEvent != null && evt.myAddEntityToQueueEvent == entityToQueueEvent)
                    {
                       for (int i = 0; i < myBaseActorCostRoles.Count; i++)
                        {
                             UnitWorkQueue.unlockWorkers(myBaseActorCostRoles[i], myBaseActorCostCounts[myBaseActorCostRoles[i]]);
                        }
                        myWorkerIconsTooltip.setIconsCount(0);
                    }
                }
            });

            IListenerHolder changeWorkersCountListener = GameContext.Events.registerListener<ChangeWorkersCountInProductionBuildingEvent>((ChangeWorkersCountInProductionBuildingEvent evt) =>
            {
                if (evt.myEntity == entity)
                {
                    // Shown when the new count is 0 or below; showSleepIndicator does nothing when
                    // the animator is null.
                    var myMeshAnimator = (MeshAnimator)blackboardComponent.data.Get(EgyptStrings.str_sleepIndicator);
                    showSleepIndicator(myMeshAnimator, evt.myWorkersCount <= 0);
                }
            });

            // Tooltip destruction is deferred to a primary ticker entry with delay 0 and guarded
            // by isAlive. The blackboard is then marked unbound, the timer cancelled and all four
            // listeners removed.
            unbindComponent.AddCallback(this, delegate
            {
                GameContext.PrimaryTicker.Add(0, delegate
                {
                    if (myWorkerIconsTooltip.isAlive())
                    {
                        myWorkerIconsTooltip.destroy();
                    }
                },
                    "destroy icons");
                blackboardComponent.data.Put(myUnbindKey, SystemStrings.str_unbinded);
                cancelTimerTween(entity);
                startListener.unlisten();
                stopListener.unlisten();
                cantDoListener.unlisten();
                changeWorkersCountListener.unlisten();
            });

            // The sleep indicator exists only when sleepIndicator is configured. It is attached to
            // the entity's base object and stored on the blackboard for the worker-count listener.
            if (!Str.isNullOrEmpty(mySleepIndicator))
            {
                var mySleepMeshAnimator = (MeshAnimator)AnimatorRegistry.createFromResource(mySleepIndicator, true, false);
                mySleepMeshAnimator.setSequence(0, false); 
                mySleepMeshAnimator.registerForUpdates();
                TransformComponent mapElementComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                BaseObject gameObject = mapElementComponent.getBaseObject();
                gameObject.addReferencePart(str_sleepIndicator, mySleepMeshAnimator);
                
                var aabb = gameObject.calculateMaxAABB();
                
                // Placed three quarters of the way up the object's largest bounds, so min.y 0 and
                // max.y 4 give y 3, with z -0.01 in front.
                var sleepIndicatorPosition = 0.75f * aabb.max.y + 0.25f * aabb.min.y;
                gameObject.addChild(mySleepMeshAnimator, new Vector3(0, sleepIndicatorPosition, -0.01f), false);
                // A negative flip coefficient mirrors the indicator on x to match the flipped
                // entity.
                if (mapElementComponent.getFlipCoeff() < 0)
                {
                    mySleepMeshAnimator.transform.localScale = new Vector3(-1, 1, 1);
                }
                blackboardComponent.data.Put(EgyptStrings.str_sleepIndicator, mySleepMeshAnimator);
            }
        }

        private void showSleepIndicator(MeshAnimator mySleepMeshAnimator, bool isVisible)
        {
            if (mySleepMeshAnimator != null)
            {
                mySleepMeshAnimator.setActive(isVisible);
            }
        }

        /// <summary>
        /// Scratch buffer reused by every arrival on every entity; its contents are valid only
        /// right after LoadDotsByName.
        /// </summary>
        private static readonly ActionList<Dot> myDotsResult = new ActionList<Dot>(8);

        private static void initBlackboardValues(WorkDataComponent blackboardComponent)
        {
            blackboardComponent.data.Put(EgyptStrings.str_arrivedActorsCount, 0);
            blackboardComponent.data.Put(EgyptStrings.str_arrivedActorsList, new List<Entity>());
        }

        /// <summary>
        /// Drops the worker count by one. Falling below the base cost stops production. Falling
        /// from base plus upgrade to one less slows the remaining time back down and restores the
        /// base actions on completion.
        /// </summary>
        private void removeActorFromProduction(Entity entity, WorkDataComponent blackboardComponent, WorkerIconsTooltip myWorkerIconsTooltip)
        {
            // Take base total 2 and upgrade total 1. Dropping from 3 to 2 takes the slow-down
            // branch (2 == 2 + 1 - 1), and dropping from 2 to 1 stops production. With upgrade
            // total 0 the second target equals base - 1, which the first branch already catches.
            int arrivedActorsCount = (int)blackboardComponent.data.Get(EgyptStrings.str_arrivedActorsCount);
            arrivedActorsCount--;
            blackboardComponent.data.Put(EgyptStrings.str_arrivedActorsCount, arrivedActorsCount);
            myWorkerIconsTooltip.setIconsCount(arrivedActorsCount);
            if (arrivedActorsCount < myBaseActorCostTotalCount)
            {
                // The stopping state set here is cleared by addActorToProduction when the base
                // total is reached again.
                cancelTimerTween(entity);
                StopHandlerComponent stopHandlerComponent = entity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                stopHandlerComponent.SetStopping(true);
            }
            else if (arrivedActorsCount == myBaseActorCostTotalCount + myUpgradeActorCostTotalCount - 1)
            {
                // Only an existing timer is changed. The reciprocal coefficient is passed and
                // completion goes back to the base actions.
                var timerTween = FeatureBase.getTimerTweenForFeature(blackboardComponent, id);
                if (timerTween != null)
                {
                    timerTween.setCoeffForRemainingTime(1f / upgradeCoeff);
                    timerTween.setTweenCompletedDelegate(delegate
                    {
                        ActionBase.processAllActions(this, myBaseActions, entity, delegate
                        {
                        });
                    });
                }
            }

            // Also received by this feature's own listener, which shows the sleep indicator when
            // the count reaches 0.
            GameContext.Events.fireEvent(new ChangeWorkersCountInProductionBuildingEvent(entity, arrivedActorsCount));
        }

        /// <summary>
        /// Hides the arriving actor, records it, raises the count and sets the icon in slot count -
        /// 1. With base total 2 and upgrade total 1, the 2nd arrival starts a repeating baseTime
        /// timer running the base actions. The 3rd passes upgradeCoeff to that timer and switches
        /// it to the upgrade actions, and later arrivals only change icons. With upgrade total 0
        /// the two targets coincide and only the first branch runs.
        /// </summary>
        private void addActorToProduction(Entity entity, Entity actor, WorkDataComponent blackboardComponent, WorkerIconsTooltip myWorkerIconsTooltip)
        {
            TransformComponent actorMapElementComponent = actor.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            BaseObject actorBaseObject = actorMapElementComponent.getBaseObject();
            actorBaseObject.setActive(false);
            var arrivedActorsList = (List<Entity>)blackboardComponent.data.Get(EgyptStrings.str_arrivedActorsList);
            arrivedActorsList.Add(actor);
            int arrivedActorsCount = (int)blackboardComponent.data.Get(EgyptStrings.str_arrivedActorsCount);
            arrivedActorsCount++;
            blackboardComponent.data.Put(EgyptStrings.str_arrivedActorsCount, arrivedActorsCount);
            myWorkerIconsTooltip.setIconMesh(arrivedActorsCount - 1, EgyptStrings.str_zombiinbase);
            if (arrivedActorsCount == myBaseActorCostTotalCount)
            {
                // baseTime is read once here and passed to the timer as a number.
                createTimerTween(entity, baseTime, isRepeatable: true, null, delegate
                {
                    ActionBase.processAllActions(this, myBaseActions, entity, delegate
                    {
                    });
                });

                // Clears the stopping state set by removeActorFromProduction.
                StopHandlerComponent stopHandlerComponent = entity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                stopHandlerComponent.SetStopping(false);
            }
            else if (arrivedActorsCount == myBaseActorCostTotalCount + myUpgradeActorCostTotalCount)
            {
				var timerTween = FeatureBase.getTimerTweenForFeature(blackboardComponent, id);
                if(timerTween != null)
                {
					timerTween.setCoeffForRemainingTime(upgradeCoeff);
					timerTween.setTweenCompletedDelegate(delegate
					{
                        ActionBase.processAllActions(this, myUpgradeActions, entity, delegate
                        {
                        });
					});
				}
			}
            // The tooltip is made visible on every arrival.
            myWorkerIconsTooltip.setActive(true);

            GameContext.Events.fireEvent(new ChangeWorkersCountInProductionBuildingEvent(entity, arrivedActorsCount));
        }

        /// <summary>
        /// Uses the worker count from EgyptLogicHelper, not the blackboard count kept by this
        /// feature.
        /// </summary>
        public Str getCurrentProducedItemRole(Entity entity)
        {
            var workersInBuilding = EgyptLogicHelper.getWorkersAmountInBuilding(entity);
            return getProducedItemRole(workersInBuilding);

        }

        /// <summary>
        /// Picks the action list by worker count and returns the role of its first createObject
        /// action. With base total 2 and upgrade total 1, 3 or more workers use the upgrade actions
        /// and 2 use the base actions. 0 or 1 return Str.Empty, as does a list without a
        /// CreateObjectAction.
        /// </summary>
        public Str getProducedItemRole(int workersInBuilding)
        {
            ActionList<ActionBase> actions = null;
            if (workersInBuilding >= myBaseActorCostTotalCount + myUpgradeActorCostTotalCount)
            {
                actions = myUpgradeActions;
            }
            else if (workersInBuilding >= myBaseActorCostTotalCount)
            {
                actions = myBaseActions;
            }
            if (actions != null)
            {
                for (int i = 0; i < actions.GetCount(); i++)
                {
                    var action = actions[i];
                    // Both the type string and the runtime type must match; a createObject action
                    // of another class is skipped.
                    if (action.getType() == SystemStrings.str_createObject)
                    {
                        if (action is CreateObjectAction createObjectAction)
                        {
                            return createObjectAction.getRole();
                        }
                    }
                }
            }
            return Str.Empty;
        }

        /// <summary>
        /// Entries {worker, actorsAmount 2}, {worker}, {priest} give roles [worker, priest] and
        /// counts worker 3, priest 1. They also give three worker ActorData entries, one priest
        /// entry, and a total of 4. A missing actorsAmount counts as 1.
        /// </summary>
        private static void loadActorCostFromJson(JsonSerializer.Array baseActorsCostArray, List<Str> actorCostRoles, Dictionary<Str, int> actorCostAmounts, Dictionary<Str, List<ActorData>> actorCostData, out int actorCostTotalAmount)
        {
			actorCostTotalAmount = 0;
            for (int i = 0; i < baseActorsCostArray.size(); i++)
            {
                JsonSerializer baseActionJson = baseActorsCostArray.getItem(i);
                ActorData actorData = ActorData.loadFromJson(baseActionJson);
                var actorsAmount = baseActionJson.getInt("actorsAmount", 1);

                if (!actorCostData.ContainsKey(actorData.myActorRole))
                {
                    actorCostData.Add(actorData.myActorRole, new List<ActorData>());
                    actorCostAmounts.Add(actorData.myActorRole, 0);
                }
                // The same ActorData is added once per required actor, so the list length matches
                // the role's count.
                for (int j = 0; j < actorsAmount; j++)
                {
                    actorCostData[actorData.myActorRole].Add(actorData);
                }

                if (!actorCostRoles.Contains(actorData.myActorRole))
                {
                    actorCostRoles.Add(actorData.myActorRole);
                }
                actorCostAmounts[actorData.myActorRole] += actorsAmount;
                actorCostTotalAmount += actorsAmount;
            }
        }

    }

    /// <summary>
    /// Fired after each add or remove with the count reached; this feature uses it to toggle the
    /// sleep indicator.
    /// </summary>
    public class ChangeWorkersCountInProductionBuildingEvent : AbstractEvent
    {
        public Entity myEntity;
        public int myWorkersCount;

        public ChangeWorkersCountInProductionBuildingEvent(Entity entity, int workersCount)
        {
            myEntity = entity;
            myWorkersCount = workersCount;
        }
    }
}
