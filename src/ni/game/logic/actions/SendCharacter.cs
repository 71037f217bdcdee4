/*
 * Sends the acting entity to a target entity, found by role or label, using a primary target set
 * and an alternative set. It chooses among passable targets either by shortest path or at random,
 * and falls back to the first listed target. Dispatch has three modes: straight to a dot position
 * ignoring spots, to the first free dot (which it then disables), or the normal follow. Afterwards
 * it resets the behaviour tree to path following, stores a callback in work data that runs the
 * configured at-place actions, and sets the animation and optional speed. The action completes
 * synchronously, and the at-place actions run only when something invokes that stored callback.
 */
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.ai.b3;
using ni.algo.graph;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class SendCharacter : ActionBase
    {
        #region Methods

        #region Constructors

        public SendCharacter() { }

        #endregion

        #region ActionBase impl

        public override ActionBase createInstance()
        {
            return new SendCharacter();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myCharacterSequence = actionJson.getStr("characterSequence");
            myTarget = actionJson.getStr("target");
            myAlternative = actionJson.getStr("alternative");
            // searchBy defaults to the role string; process treats any value other than role or
            // label as "do nothing".
            mySearchBy = actionJson.getStr("searchBy", SystemStrings.str_role);
            myTargetDot = actionJson.getStr("targetDot");
            myAlternativeDot = actionJson.getStr("alternativeDot");
            myIgnoreSpots = actionJson.getBool("ignoreSpots", false);
            // The JSON default here is false, which replaces the field initializer's true whenever
            // loadFromJson runs.
            sendToFreeDot = actionJson.getBool("sendToFreeDot", false);
            isSpeedChanged = actionJson._getFloat("speed", out mySpeed);
            isClosestPath = actionJson.getBool("closestPath", true);

            // Each nested action is built by ActionFabric and appended to myActions; these are
            // what run when the character arrives.
            JsonSerializer.Array tmpActions = actionJson.getArray("actionsAtPlace");
            if (tmpActions != null)
            {
                for (int i = 0; i < tmpActions.size(); i++)
                {
                    JsonSerializer tmpAction = tmpActions.getItem(i);
                    myActions.Add(ActionFabric.loadFromJson(tmpAction));
                }
            }
        }

        public override void process(FeatureBase feature, Entity entity, Callback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }
            if (checkAllConditions(entity))
            {
                List<Entity> targetEntities = null;
                List<Entity> alternativeTargetEntities = null;
                // Starts from the configured dot; later branches may switch this local copy to the
                // alternative dot.
                Str targetDot = myTargetDot;
                if (mySearchBy == SystemStrings.str_role)
                {
                    targetEntities = GameContext.ObjectDescriptors.getEntitiesWithRole(myTarget);
                    alternativeTargetEntities = GameContext.ObjectDescriptors.getEntitiesWithRole(myAlternative);
                }
                else if (mySearchBy == SystemStrings.str_label)
                {
                    targetEntities = EntityTagger.GetTagEntities(myTarget);
                    alternativeTargetEntities = EntityTagger.GetTagEntities(myAlternative);
                }
                else
                {
                    complete();
                    return;
                }
                // When the primary set is empty the alternative set replaces it, together with the
                // alternative dot. When both are empty the action ends without sending anything.
                if (targetEntities == null || targetEntities.Count == 0)
                {
                    if (alternativeTargetEntities == null || alternativeTargetEntities.Count == 0)
                    {
                        complete();
                        return;
                    }
                    else
                    {
                        // Only this run uses the alternative dot; the loaded field is kept for
                        // later runs of this same instance.
                        targetDot = myAlternativeDot;
                        targetEntities = alternativeTargetEntities;
                    }
                }
                Entity targetEntity = null;
                if (isClosestPath)
                {
                    // Picks the passable target with the fewest path nodes, falling back to the
                    // alternative set if none is passable. The dot is switched to myAlternativeDot
                    // when an alternative target is chosen.
                    targetEntity = getEntityWithShortestPath(entity, targetEntities);
                    if (targetEntity == null && alternativeTargetEntities != null && alternativeTargetEntities.Count != 0)
                    {
                        targetEntity = getEntityWithShortestPath(entity, alternativeTargetEntities);
                        if (targetEntity != null)
                        {
                            targetDot = myAlternativeDot;
                        }
                    }
                } else
                {
                    // Collects every target with a passable path, trying the alternative set only
                    // when none of the primary ones are passable.
                    List<Entity> targets = getTargetsWithUnblockedPath(entity, targetEntities);
                    if (targets.Count == 0 && alternativeTargetEntities != null && alternativeTargetEntities.Count != 0)
                    {
                        targets = getTargetsWithUnblockedPath(entity, alternativeTargetEntities);
                        if (targets.Count != 0)
                        {
                            targetDot = myAlternativeDot;
                        }
                    }
                    if (targets.Count != 0)
                    {
                        int index = NIMathUtils.randomNormal(0, targets.Count);
                        targetEntity = targets[index];
                    }
                }
                // When no passable target exists, the first listed target is used without any path
                // check. Example: two primary targets that are both blocked and an empty
                // alternative set give targetEntities[0] with myTargetDot.
                if (targetEntity == null)
                {
                    targetEntity = targetEntities[0];
                }
                // myIgnoreSpots takes precedence over sendToFreeDot; the normal follow is used
                // only when both are false.
                if (myIgnoreSpots)
                {
                    sendIgnoringSpots(entity, targetEntity, targetDot);
                }
                else if (sendToFreeDot)
                {
                    // Claims the first dot with this name that is not disabled and disables it, so
                    // later senders skip it. If every dot is disabled, no send happens, but the
                    // blackboard, animation and speed below are still reset.
                    List<Dot> dots = new List<Dot>();
                    DotRegistry.LoadDotsByName(targetEntity, targetDot, dots);
                    DotRegistry getDotManagementComponent = targetEntity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
                    for (int i = 0; i < dots.Count; i++)
                    {
                        if (!getDotManagementComponent.IsDotDisabled(dots[i].myId))
                        {
                            UnitsManager.sendCharacterToFollowTarget(entity, targetEntity, targetDot, dots[i]);
                            getDotManagementComponent.DisableDot(dots[i].myId);
                            break;
                        }
                    }
                }
                else
                {
                    UnitsManager.sendCharacterToFollowTarget(entity, targetEntity, targetDot);
                }
                // Replacing the blackboard discards earlier behaviour-tree state before the
                // path-following tree becomes the root.
                BlackboardComponent bT_BlackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.TypeId);
                bT_BlackboardComponent.blackboard = new Blackboard(entity, null);
                bT_BlackboardComponent.blackboard.setRootTask(AIEngine.getBTree(SystemStrings.str_pathFollowing));
                WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                // The feature and action list are bundled so the deferred callback can run them
                // later. That run receives an empty completion, so nothing waits for it.
                ActionsAtPlace actionsAtPlace = new ActionsAtPlace(feature, myActions);
                Callback callback = new Callback(() =>
                {
                    ActionBase.processAllActions(actionsAtPlace.Feature, actionsAtPlace.Actions, entity, new Callback(() => { }));
                });
                // Stored under the "actionsAtPlace" key, where it waits until the key is read and
                // invoked.
                blackboardComponent.data.Put(Str.create("actionsAtPlace"), callback);
                MeshAnimationState animationComponent = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                if (Str.isNullOrEmpty(myCharacterSequence))
                {
                    animationComponent.meshAnimator.setSequence(SystemStrings.str_run0);
                }
                else
                {
                    animationComponent.meshAnimator.setSequence(myCharacterSequence, true);
                }
                if (isSpeedChanged)
                {
                    PositionProvider speedScaleComponent = entity.GetComponent<PositionProvider>(PositionProvider.TypeIndex);
                    // Unlike SendAllCharacters, this getter always returns mySpeed, with no check
                    // of the character's work data.
                    speedScaleComponent.provider = new FloatGetter(() => { return mySpeed; });
                }
            }
            complete();
        }

        /// <summary>
        /// Computes the target's 2D position from an explicit dot when one is given, otherwise from
        /// the dot name. It then replaces the character's spot path with a single waypoint at that
        /// position, with z taken from zForObjectsIgnoringSpots, and marks the path completed.
        /// </summary>
        private void sendIgnoringSpots(EntityBase character, EntityBase target, Str dotName, Dot dot = null)
        {
            Vector2 targetPos;
            if (dot != null)
            {
                targetPos = DotRegistry.ComputeDotPosition(target, dot, null, false);
            }
            else
            {
                targetPos = DotRegistry.GetDotPosition(target, dotName);
            }
            Vector3 point = new Vector3(targetPos.x, targetPos.y, zForObjectsIgnoringSpots);
            SpotPathState ignorePointComponent = character.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
            ignorePointComponent.Reset();
            ignorePointComponent.isCompleted = true;
            ignorePointComponent.waypoints.Add(point);
        }

        /// <summary>
        /// Returns a new list of the targets whose path is passable, in their original order; it
        /// may be empty.
        /// </summary>
        private List<Entity> getTargetsWithUnblockedPath(Entity entity, List<Entity> targets)
        {
            List<Entity> unblockedPathTargets = new List<Entity>();
            for (int i = 0; i < targets.Count; i++)
            {
                List<Node<SpotNode>> path = WorkerBaseFeature.findPath(entity, targets[i]);
                if(WorkerBaseFeature.isPathPassable(path))
                {
                    unblockedPathTargets.Add(targets[i]);
                }
            }
            return unblockedPathTargets;
        }

        /// <summary>
        /// Picks the passable target whose path has the fewest nodes, or returns null when none is
        /// passable. Because the comparison is strict, ties keep the earlier target: path lengths
        /// 5, 3, 3 select the second target.
        /// </summary>
        private Entity getEntityWithShortestPath(Entity entity, List<Entity> targets)
        {
            int length = int.MaxValue;
            Entity target = null;
            for (int i = 0; i < targets.Count; i++)
            {
                List<Node<SpotNode>> path = WorkerBaseFeature.findPath(entity, targets[i]);
                if(WorkerBaseFeature.isPathPassable(path))
                {
                    if(length > path.Count)
                    {
                        length = path.Count;
                        target = targets[i];
                    }
                }
            }
            return target;
        }
        #endregion
        #endregion

        #region Members

        private Str myCharacterSequence;
        private Str myTarget;
        private Str myAlternative;
        private Str mySearchBy;
        private Str myTargetDot;
        private Str myAlternativeDot;
        private bool isSpeedChanged;
        private bool isClosestPath = true;
        private bool myIgnoreSpots;
        /// <summary>
        /// This initializer is overwritten by loadFromJson, whose default is false.
        /// </summary>
        private bool sendToFreeDot = true;
        private float mySpeed;
        /// <summary>
        /// Filled only by loadFromJson and shared with every ActionsAtPlace that process creates.
        /// </summary>
        private ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
        private static readonly int zForObjectsIgnoringSpots = -91;
        #endregion
    }

    /// <summary>
    /// Holds the feature and action list that the deferred arrival callback in SendCharacter needs,
    /// exposing them read-only.
    /// </summary>
    public class ActionsAtPlace
    {
        private FeatureBase myFeature;
        private ActionList<ActionBase> myActions;

        public ActionsAtPlace(FeatureBase myFeature, ActionList<ActionBase> myActions)
        {
            this.myFeature = myFeature;
            this.myActions = myActions;
        }

        public ActionList<ActionBase> Actions{
            get{return myActions;}
        }

        public FeatureBase Feature{
            get{return myFeature;}
        }
    }
}
