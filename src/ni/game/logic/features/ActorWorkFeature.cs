/*
 * Holds a work task's setup as loaded from JSON and answers questions about it. The setup covers
 * the actors each named role must supply, the action lists run before work or when queueing fails,
 * the optional completed and returned-to-base features, and the sound settings. canDoActions
 * compares each role's required count with the workers UnitWorkQueue reports as available. For
 * entities whose mesh is one of the two selector meshes, bind starts a repeating highlight job
 * once all required paths are passable. It also registers a FeatureCallbacks callback that stops
 * that job and its listener. ActorData holds one loaded actor entry.
 */
using System;
using System.Collections.Generic;
using ni.events;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.str;
using ni.animation.mesh;
using ni.utils;
using ni.game.based;
using ni.utils.calc;
using ni.utils.math;
using UnityEngine;
using System.Linq;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;

namespace ni.game.logic.features
{
    public class ActorWorkFeature : FeatureBase
    {
        //Sound data private fields
        private string mySoundPath;

        //Sound data public fields
        public Str mySoundLabel;
        public int mySoundCount = 1;
        public int mySoundDelayBetweenSounds;
        public bool mySoundDuringAction;

        private FeatureBase myWorkCompletedFeature;
        private FeatureBase myReturnedToBaseFeature;
        private bool myShowProgressBar;
        private bool myBlockCancel;
        private bool myBlockUnbind;

        public int myWorkTime;

        /// <summary>
        /// Sum of actorsAmount over every actor entry of every role. It is only ever added to, in
        /// loadFromJson.
        /// </summary>
        private int totalWorkersAmount;

        private readonly ActionList<string> mySoundPathOptions = new ActionList<string>(8);
        private ActionList<ActionBase> myActionsBeforeWorkTarget = new ActionList<ActionBase>(8);
        private ActionList<ActionBase> myCannotQueueActions = new ActionList<ActionBase>(8);
        /// <summary>
        /// Roles in first-seen order, without duplicates. canDoActions walks this list and uses
        /// each entry as a key into myActorCounts.
        /// </summary>
        private List<Str> myActorRoles = new List<Str>();
        /// <summary>
        /// Number of actors each role must supply, summed over all entries for that role.
        /// </summary>
        private Dictionary<Str, int> myActorCounts = new Dictionary<Str, int>();

        /// <summary>
        /// One list slot per required actor. An entry with actorsAmount n fills n slots with the
        /// same ActorData object.
        /// </summary>
        private Dictionary<Str, List<ActorData>> myActorsData = new Dictionary<Str, List<ActorData>>();

        public string soundPath
        {
            get
            {
                // With options loaded, each read picks an entry at an index from
                // NIMathUtils.randomNormal over 0 and the option count, so two reads can return
                // different paths. The setter changes only the fallback.
                if (mySoundPathOptions.GetCount() > 0)
                {
                    int num = NIMathUtils.randomNormal(0, mySoundPathOptions.GetCount());
                    return mySoundPathOptions.GetAt(num);
                }
                return mySoundPath;
            }
            set => mySoundPath = value;
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            myWorkTime = json.getInt("workTime");

            JsonSerializer.Array arr1 = json.getArray("actors");
            if (arr1 != null)
            {
                for (int i = 0; i < arr1.size(); i++)
                {
                    JsonSerializer child = arr1.getItem(i);

                    ActorData actorData = ActorData.loadFromJson(child);
                    // A missing actorsAmount counts as one actor.
                    int actorCount = child.getInt("actorsAmount", 1);

                    actorData.myResult = json.getStr("result", Str.Empty);

                    // The first entry for a role creates both its list and a zero count, so the
                    // add into myActorCounts below always finds the key.
                    if (!myActorsData.ContainsKey(actorData.myActorRole))
                    {
                        myActorsData.Add(actorData.myActorRole, new List<ActorData>());
                        myActorCounts.Add(actorData.myActorRole, 0);
                    }

                    // Example: entries (role A, amount 2) then (role A, amount 1) leave
                    // myActorsData[A] holding three slots: the first object twice, then the
                    // second. myActorCounts[A] becomes 3, totalWorkersAmount rises by 3, and A is
                    // in myActorRoles once.
                    for (int j = 0; j < actorCount; j++)
                    {
                        myActorsData[actorData.myActorRole].Add(actorData);
                    }


                    if (!myActorRoles.Contains(actorData.myActorRole))
                        myActorRoles.Add(actorData.myActorRole);

                    myActorCounts[actorData.myActorRole] += actorCount;
                    totalWorkersAmount += actorCount;
                }
            }

            JsonSerializer.Array actionsBefore = json.getArray("actionsBeforeWorkTarget");
            if (actionsBefore != null)
            {
                for (int i = 0; i < actionsBefore.size(); i++)
                {
                    JsonSerializer child = actionsBefore.getItem(i);
                    myActionsBeforeWorkTarget.Add(ActionFabric.loadFromJson(child));
                }
            }

            actionsBefore = json.getArray("cannotQueueActions");
            if (actionsBefore != null)
            {
                for (int i = 0; i < actionsBefore.size(); i++)
                {
                    JsonSerializer child = actionsBefore.getItem(i);
                    myCannotQueueActions.Add(ActionFabric.loadFromJson(child));
                }
            }

            // The progress bar stays visible unless the JSON sets hideProgressBar to true.
            myShowProgressBar = !json.getBool("hideProgressBar");

            JsonSerializer workCompleted = json.getObject("workCompleted");
            if (workCompleted != null)
            {
                myWorkCompletedFeature = FeatureFabric.loadFromJson(workCompleted);
            }

            JsonSerializer returnedToBase = json.getObject("returnedToBase");
            if (returnedToBase != null)
            {
                myReturnedToBaseFeature = FeatureFabric.loadFromJson(returnedToBase);
            }

            // soundLabel falls back to "loopSound" when absent.
            mySoundLabel = json.getStr("soundLabel", Str.create("loopSound"));
            mySoundPath = json.getString("playSound");

            JsonSerializer.Array soundPathOptions = json.getArray("randomSoundPathOptions");

            if (soundPathOptions != null)
            {
                for (int i = 0; i < soundPathOptions.size(); i++)
                {
                    JsonSerializer child = soundPathOptions.getItem(i);
                    mySoundPathOptions.Add(child.getString("playSound"));
                }
            }

            mySoundDelayBetweenSounds = json.getInt("soundDelayBetween");

            mySoundCount = json.getInt("soundCount", 1);

            mySoundDuringAction = json.getBool("soundDuringWork");

            myBlockCancel = json.getBool("blockCancel");

            myBlockUnbind = json.getBool("blockUnbind");
        }

        public bool isUnbindBlocked()
        {
            return myBlockUnbind;
        }

        public int getWorkTime()
        {
            return myWorkTime;
        }

        public FeatureBase getWorkCompletedWorkerFeature(Str actorRole)
        {
            return getActorData(actorRole).myWorkCompletedWorkerFeature;
        }

        public FeatureBase getWorkCompletedFeature()
        {
            return myWorkCompletedFeature;
        }

        public FeatureBase getReturnedToBaseFeature()
        {
            return myReturnedToBaseFeature;
        }

        /// <summary>
        /// Returns the first action of the given type in load order, or null when none matches.
        /// </summary>
        public ActionBase getActionBeforeWorkTargetByType(Str actionType)
        {
            for (int i = 0; i < myActionsBeforeWorkTarget.GetCount(); i++)
            {
                if (myActionsBeforeWorkTarget.GetAt(i).getType() == actionType)
                {
                    return myActionsBeforeWorkTarget.GetAt(i);
                }
            }

            return null;
        }

        public bool isProgressBarVisible()
        {
            return myShowProgressBar;
        }

        public override void bind(Entity entity)
        {
            base.bind(entity);

            FeatureCallbacks activeContainerComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            // This feature comes from the entity's own descriptor, not from
            // myReturnedToBaseFeature. Its change-variables action receives the level object's
            // custom variables only when it declares one.
            FeatureBase returnledToBaseFeature = activeContainerComponent.descriptor.getFeature(SystemStrings.str_returnedToBase);
            if (returnledToBaseFeature != null)
            {
                ChangeVariablesAction action = (ChangeVariablesAction)returnledToBaseFeature.getActionByType(SystemStrings.str_changeVariables);
                if (action.hasCustomVariable())
                    action.setCustomVariables(LevelObject.getLevelObject());
            }
            MeshAnimator entityMeshAnimator = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex).meshAnimator;
            Str entityMeshName = entityMeshAnimator.getName();

            // The highlight job is set up only for the two selector meshes. Other entities get
            // just the descriptor step above.
            if (entityMeshName == SystemStrings.str_selectorMAName || entityMeshName == SystemStrings.str_selectorSmallMAName)
            {
                Job job = null;
                IListenerHolder selectorUpdateListener = null;

                // While some required path is blocked, no job starts yet. Instead an event
                // listener waits for a spot to unblock or a worker role to register.
                if (!WorkerBaseFeature.isAllRequiredPathsPassable(entity, this))
                {
                    selectorUpdateListener = GameContext.Events.registerListener<ActionEvent>(evt =>
                    {
                        if (evt.ACTION.Equals("SpotUnblocked") || evt.ACTION.Equals("registerWorkerRole"))
                        {
                            // Each matching event re-runs the full path check. Only a passing
                            // check starts the job and drops the listener, so later events cannot
                            // start a second job through it.
                            if (WorkerBaseFeature.isAllRequiredPathsPassable(entity, this))
                            {
                                job = GameContext.SecondaryTicker.Add(250, () =>
                                {
                                    updateHighlight(entity, entityMeshAnimator, SystemStrings.str_idle0, SystemStrings.str_idle2);
                                },
                                    "updateSelectorSequence", true, 0);
                                if (selectorUpdateListener != null)
                                {
                                    selectorUpdateListener.unlisten();
                                }
                            }
                        }
                    });
                }
                else
                {
                    // Paths are already passable, so the repeating highlight job starts right away
                    // with the same settings as the deferred one.
                    job = GameContext.SecondaryTicker.Add(250, () =>
                    {
                        updateHighlight(entity, entityMeshAnimator, SystemStrings.str_idle0, SystemStrings.str_idle2);
                    },
                        "updateSelectorSequence", true, 0);
                }

                // job and selectorUpdateListener are captured locals, so this cleanup sees
                // whichever job and listener exist when it runs, including a job started later by
                // the event listener.
                activeContainerComponent.AddCallback(this, () =>
                {
                    if (selectorUpdateListener != null)
                    {
                        selectorUpdateListener.unlisten();
                    }
                    GameContext.SecondaryTicker.Cancel(job);
                });
            }
        }

        public override bool canDoActions(EntityBase entity = null)
        {
            // The check needs both the base feature's conditions and enough workers for every
            // role. A single short role fails it, and an empty role list passes once the base
            // check passes.
            if (base.canDoActions())
            {
                if (!GameContext.IsCurrentModeEnabled())
                {
                    for (int i = 0; i < myActorRoles.Count; i++)
                    {
                        // Outside the current mode, only workers counted as free are enough. For
                        // example, a role needing 2 with 1 free makes the feature unavailable.
                        if (myActorCounts[myActorRoles[i]] > UnitWorkQueue.getFreeWorkersCount(myActorRoles[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < myActorRoles.Count; i++)
                    {
                        int totalCount = UnitWorkQueue.getTotalWorkersCount(myActorRoles[i]);
                        int hpLocked = UnitWorkQueue.getWorkersLockedCount(myActorRoles[i]);

                        // In the current mode, busy workers still count and only locked ones are
                        // excluded. For example, total 5 with 4 locked leaves 1, so a role needing
                        // 2 fails.
                        int availableCount = totalCount - hpLocked;

                        if (myActorCounts[myActorRoles[i]] > availableCount)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            return false;
        }

        public void doActionsBeforeWorkWorker(Entity entity, Str actorRole)
        {
            // Uses the role's first loaded entry. The list is null when that entry had no
            // actionsBeforeWorkWorker array, and then nothing runs.
            ActionList<ActionBase> actionBases = getActorData(actorRole).myActionsBeforeWorkWorker;
            if (actionBases != null)
            {
                ActionBase.processAllActions(this, actionBases, entity, () =>
                {
                });
            }
        }

        public void doActionsBeforeWorkTarget(Entity entity, Callback complete = null)
        {

            // Swaps a null callback for a no-op, so processAllActions always gets one to call.
            if (complete == null) complete = () =>
            {
            };

            ActionBase.processAllActions(this, myActionsBeforeWorkTarget, entity,
                complete);
        }

        public void doActionsWhenCannotQueueForFork(Entity entity)
        {
            ActionBase.processAllActions(this, myCannotQueueActions, entity, () =>
            {
            });
        }

        /// <summary>
        /// The role must have been loaded and actorNumber must be below that role's slot count.
        /// Otherwise the dictionary or list indexer throws.
        /// </summary>
        public ActorData getActorData(Str actorRole, int actorNumber = 0)
        {
            return myActorsData[actorRole][actorNumber];
        }

        public int getWorkersAmount(Str key)
        {
            return myActorCounts[key];
        }

        public int getTotalActorsCount()
        {
            return totalWorkersAmount;
        }

        public bool isBlockCancel()
        {
            return myBlockCancel;
        }

        /// <summary>
        /// These getters return the feature's own collections, so a caller that changes them
        /// changes this feature's state.
        /// </summary>
        public List<Str> getActorRoles()
        {
            return myActorRoles;
        }

        public Dictionary<Str, int> getActorCounts()
        {
            return myActorCounts;
        }

        public Dictionary<Str, List<ActorData>> getActorsData()
        {
            return myActorsData;
        }
    }

    /// <summary>
    /// One actor entry parsed from an item of the "actors" array. Its myResult is filled in by
    /// ActorWorkFeature.loadFromJson, not by ActorData.loadFromJson.
    /// </summary>
    public class ActorData
    {
        public Str myActorRole = Str.Empty;
        public bool myRotateTargetToActor;
        public ActionList<ActionBase> myActionsBeforeWorkWorker;
        public FeatureBase myWorkCompletedWorkerFeature;
        public Str myActorRunSequence = Str.Empty;
        public Str myActorSequence = Str.Empty;
        public Str myActorSequenceOnFinish = Str.Empty;
        public Str myInteractionDot = Str.Empty;
        public Str myRotateActorToTargetDot = Str.Empty;
        public int myOrientationCamera = -1;
        public Str myRotateTargetToActorDot = Str.Empty;
        public Str myResult;

        public static ActorData loadFromJson(JsonSerializer child)
        {
            ActorData data = new ActorData();
            data.myActorRole = child.getStr("actor");
            data.myActorRunSequence = child.getStr("actorRunSequence");
            data.myActorSequence = child.getStr("actorSequence");
            data.myActorSequenceOnFinish = child.getStr("actorSequenceOnFinish");
            // interactionDot falls back to SystemStrings.str_interaction, and orientationCamera
            // falls back to -1.
            data.myInteractionDot = child.getStr("interactionDot", SystemStrings.str_interaction);
            data.myOrientationCamera = child.getInt("orientationCamera", -1);
            data.myRotateActorToTargetDot = child.getStr("rotateActorToTargetDot");
            data.myRotateTargetToActorDot = child.getStr("rotateTargetToActorDot");
            data.myRotateTargetToActor = child.getBool("rotateTargetToActor");

            JsonSerializer.Array actionacStart = child.getArray("actionsBeforeWorkWorker");
            if (actionacStart != null)
            {
                // The list is created only when the array exists, which is why
                // doActionsBeforeWorkWorker checks for null.
                data.myActionsBeforeWorkWorker = new ActionList<ActionBase>(8);
                for (int i = 0; i < actionacStart.size(); i++)
                {
                    JsonSerializer tag = actionacStart.getItem(i);
                    data.myActionsBeforeWorkWorker.Add(ActionFabric.loadFromJson(tag));
                }
            }

            JsonSerializer workCompleted = child.getObject("workCompletedWorker");
            if (workCompleted != null)
            {
                data.myWorkCompletedWorkerFeature = FeatureFabric.loadFromJson(workCompleted);
            }

            return data;
        }
    }
}
