/*
 * On every secondary ticker tick, measures the 2D distance from the bound entity to each entity
 * that has the configured role. It fires one action list when a target comes within range and
 * another when it moves back out. Each bind stores the tick callback in the entity's
 * WorkDataComponent under the configured label, replacing any earlier one, and unbind removes it
 * from both the ticker and the data. Per-target state lives in the closure, so each bind starts
 * with no target counted as near.
 */
using System.Collections.Generic;
using ni.game.based;
using ni.game.logic;
using ni.events;
using ni.game.logic.actions;
using ni.serialization;
using UnityEngine;
using ni.utils.str;
using ni.utils;
using Alignments;
using App.Editor.Events;
using App.Jobs;
using Serialization.Values;

namespace ni.game.logic.features
{
    public class CheckDistanceFeature : FeatureBase
    {
        private readonly ActionList<ActionBase> myActionsMore = new ActionList<ActionBase>(8);
        private readonly ActionList<ActionBase> myActionsLess = new ActionList<ActionBase>(8);
        
        private Str myToRole;
        private Str myTargetDot = Str.Empty;
        private Str mySourceDot = Str.Empty;
        
        private Str myLabel;

        /// <summary>
        /// Threshold in world units, derived from distanceInPixels by dividing by 100. For example,
        /// 250 gives 2.5.
        /// </summary>
        private float myDistance;
        /// <summary>
        /// When true, actions run on the target entity; otherwise they run on the bound entity.
        /// </summary>
        private bool myActWithTo;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myTargetDot = json.getStr("targetDot");
            mySourceDot = json.getStr("sourceDot");
            myToRole = json.getStr("to");
            myLabel = json.getStr("label");
            myDistance = json.getInt("distanceInPixels") / 100f;
            myActWithTo = json.getBool("actWithTo");

            JsonSerializer.Array arr = json.getArray("actionsMore");
            if (arr != null)
            {
                for (int i = 0; i < arr.size(); i++)
                {
                    JsonSerializer child = arr.getItem(i);
                    myActionsMore.Add(ActionFabric.loadFromJson(child));
                }
            }

            arr = json.getArray("actionsLess");
            if (arr != null)
            {
                for (int i = 0; i < arr.size(); i++)
                {
                    JsonSerializer child = arr.getItem(i);
                    myActionsLess.Add(ActionFabric.loadFromJson(child));
                }
            }
        }

        private ElapsedCallback createLambda(Entity from)
        {
            // The targets within the distance, so a crossing is tracked for each target on its own.
            HashSet<Entity> near = new HashSet<Entity>();
            // The source transform is looked up once, when the callback is built, not on each
            // tick.
            TransformComponent tdcFrom = from.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

            return elapsed => {
                // Targets are looked up again on every tick, so entities that gain the role later
                // are measured too.
                var toEntitys = GameContext.ObjectDescriptors.getEntitiesWithRole(myToRole);

                if (toEntitys.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < toEntitys.Count; i++)
                {
                    var To = toEntitys[i];
                    var tdcTo = To.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

                    if (tdcTo != null)
                    {
                        Vector2 fromPosition;

                        // A named source dot replaces the entity's transform position as the point
                        // measured from. The same applies to the target dot below.
                        if (mySourceDot != Str.Empty)
                        {
                            fromPosition = (Vector2)DotRegistry.GetDotPosition(from, mySourceDot);
                        }
                        else
                        {
                            fromPosition = tdcFrom.getPosition();
                        }

                        Vector2 toPosition;

                        if (myTargetDot != Str.Empty)
                        {
                            toPosition = (Vector2)DotRegistry.GetDotPosition(To, myTargetDot);
                        }
                        else
                        {
                            toPosition = tdcTo.getPosition();
                        }

                        Vector2 positionDifference = fromPosition - toPosition;

                        // The set makes each action list fire once per crossing. For example, with
                        // threshold 2.5 and a target at 3, then 2, then 1, then 4: the first tick
                        // fires nothing because the target was never near. The second fires
                        // actionsLess, the third nothing, and the fourth actionsMore. At exactly
                        // the threshold neither branch fires and the state is kept.
                        if (positionDifference.magnitude < myDistance && near.Add(To))
                        {
                            ActionBase.processAllActions(this, myActionsLess, myActWithTo ? To : from, () => { });
                        }
                        else if (positionDifference.magnitude > myDistance && near.Remove(To))
                        {
                            ActionBase.processAllActions(this, myActionsMore, myActWithTo ? To : from, () => { });
                        }
                    }
                } 
            };
        }

        public override void bind(Entity entity)
        {
            base.bind(entity);

            WorkDataComponent container = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

            // Only one ticker callback per label per entity: a rebind removes the old one before
            // adding the new one.
            ElapsedCallback listener = container.data.Get(myLabel) as ElapsedCallback;
            if (listener != null)
            {
                GameContext.SecondaryTicker.RemoveListener(listener);
            }
            
            listener = createLambda(entity);
            container.data.Put(myLabel, listener);
            
            GameContext.SecondaryTicker.AddListener(listener);
        }

        public override void unbind(Entity entity)
        {
            base.unbind(entity);

            WorkDataComponent container = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

            // Removes the stored callback from the ticker, then deletes its entry so a later bind
            // starts fresh.
            GameContext.SecondaryTicker.RemoveListener(container.data.Get(myLabel) as ElapsedCallback);
            container.data.Remove(myLabel);
        }
    }
}
