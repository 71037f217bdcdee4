/*
 * Runs the base feature's actions only when canDoActionsAndSpend returns true. Otherwise the call
 * does nothing and the completed callback is never passed on.
 */
using System;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils;
using UnityEngine;
using Random = UnityEngine.Random;
using App.Editor.Events;
using App.Jobs;

namespace ni.game.logic.features
{
    public class BuyObjectFeature: FeatureBase {
        public BuyObjectFeature()
        {
        }
        public override void doActions(Entity entity, Callback completed = null)
        {
            if (canDoActionsAndSpend())
            {
                base.doActions(entity, completed);
            }

        }
    }
}
