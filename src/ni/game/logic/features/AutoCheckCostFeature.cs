/*
 * Runs a feature's actions whenever its cost condition changes to the wanted state. By default
 * that state is "affordable"; with revert set it is "not affordable". bind stores one Listener per
 * entity in the WorkDataComponent data under a fixed key shared by all instances, first unbinding
 * any Listener already there. The Listener subscribes to value changes of every cost variable and
 * re-tests the whole cost on each change. With unlistenAfterCompleted set, it drops its
 * subscriptions after the first run. unbind, or a run after which it unlistens, removes the stored
 * entry.
 */
using ni.game.based;
using ni.game.logic.actions;
using ni.utils.calc;
using ni.serialization;
using System;
using System.Collections.Generic;
using ni.utils.str;
using ni.utils;
using App.Editor.Events;
using App.Jobs;
using Serialization.Values;

namespace ni.game.logic.features
{
    public class AutoCheckCostFeature : FeatureBase
    {
        /// <summary>
        /// This key is static, so a second AutoCheckCostFeature bound to the same entity replaces
        /// the first one's Listener.
        /// </summary>
        private static readonly Str str_AutoCheckCostFeatureData = Str.create("AutoCheckCostFeatureData");

        private bool myIsRevertCondition;

        private bool myUnlistenAfterCompleted;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            myIsRevertCondition = json.getBool("revert");
            myUnlistenAfterCompleted = json.getBool("unlistenAfterCompleted");
        }

        public override void bind(Entity entity)
        {
            base.bind(entity);

            WorkDataComponent containerComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

            Listener listener = containerComponent.data.Get(str_AutoCheckCostFeatureData) as Listener;
            if (listener != null)
            {
                // The old Listener's variable subscriptions are dropped before its entry is
                // overwritten by the Put below.
                listener.unbind();
            }

            containerComponent.data.Put(str_AutoCheckCostFeatureData, new Listener(this, entity));
        }

        public override void unbind(Entity entity)
        {
            base.unbind(entity);
            unlisten(entity);
        }

        private static void unlisten(Entity entity)
        {
            WorkDataComponent containerComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            Listener listener = containerComponent.data.Get(str_AutoCheckCostFeatureData) as Listener;
            if (listener != null)
            {
                listener.unbind();
                containerComponent.data.Remove(str_AutoCheckCostFeatureData);
            }
        }

        private class Listener
        {
            private AutoCheckCostFeature myFeature;
            private Entity myEntity;
            /// <summary>
            /// One removal callback per cost variable subscription, run in order by unbind.
            /// </summary>
            private List<Callback> myUnbinders = new List<Callback>();

            public Listener(AutoCheckCostFeature feature, Entity entity)
            {
                myFeature = feature;
                myEntity = entity;

                List<CalcVarBase> cost = myFeature.getCost();
                for (int i = 0; i < cost.Count; i++)
                {
                    CalcVarBase calcVar = cost[i];
                    // The returned id is kept so the matching removal drops exactly this
                    // subscription. calcVar is declared inside the loop, so each closure holds its
                    // own variable.
                    ulong aVariantId = GameContext.GameLogic.getVariable(calcVar.getName()).addValueListener(listener);
                    myUnbinders.Add(() => GameContext.GameLogic.getVariable(calcVar.getName()).removeValueListener(aVariantId));
                }

                // Checked once at construction so a condition that is already met fires at bind
                // time, before any value changes, and with unlistenAfterCompleted listens no more.
                bool canDoActions = myFeature.canDoActions();

                // revert flips the test. Without it, actions run when the cost can be met; with
                // it, they run when the cost cannot be met.
                if (!myFeature.myIsRevertCondition && canDoActions)
                {
                    myFeature.doActions(myEntity);

                    if (myFeature.myUnlistenAfterCompleted)
                    {
                        // The constructor is still running, so this Listener is not yet in the
                        // component data. Only its subscriptions are dropped here, and bind stores
                        // it afterwards.
                        unbind();
                    }
                }
                else if (myFeature.myIsRevertCondition && !canDoActions)
                {
                    myFeature.doActions(myEntity);

                    if (myFeature.myUnlistenAfterCompleted)
                    {
                        unbind();
                    }
                }
            }

            /// <summary>
            /// The changed variable and its values are not used. Any change re-tests the full cost
            /// through canDoActions.
            /// </summary>
            public void listener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
            {
                if (!myFeature.myIsRevertCondition && myFeature.canDoActions())
                {
                    myFeature.doActions(myEntity);

                    if (myFeature.myUnlistenAfterCompleted)
                    {
                        // Here the static unlisten is used, which drops the subscriptions and also
                        // removes the stored entry from the entity.
                        unlisten(myEntity);
                    }
                }
                else if (myFeature.myIsRevertCondition && !myFeature.canDoActions())
                {
                    myFeature.doActions(myEntity);

                    if (myFeature.myUnlistenAfterCompleted)
                    {
                        unlisten(myEntity);
                    }
                }
            }

            public void unbind()
            {
                if (myUnbinders != null)
                {
                    for (int i = 0; i < myUnbinders.Count; i++)
                    {
                        myUnbinders[i]();
                    }
                }
            }
        }
    }
}
