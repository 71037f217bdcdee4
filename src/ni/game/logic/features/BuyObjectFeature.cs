using System;
using ni.controllers.htmlparsing;
using ni.events;
using ni.game.based;
using ni.game.gameresources.adapters;
using ni.game.gameresources.datamodel;
using ni.game.gameresources.datamodel.city;
using ni.game.gameresources.events;
using ni.game.gameresources.logic;
using ni.game.gameresources.view.widgets;
using ni.game.logic.actions;
using ni.game.logic.episode;
using ni.game.logic.scenesloader;
using ni.game.logic.stagelazyloader;
using ni.game.logic.ui;
using ni.game.necs;
using ni.game.view;
using ni.game.view.adapters;
using ni.game.widgets.controllers;
using ni.serialization;
using ni.utils;
using ni.utils.@string;
using UnityEngine;
using Random = UnityEngine.Random;
using App.Editor.Events;
using App.Jobs;

namespace ni.game.logic.features
{
    /// <summary>
    /// Purchase feature: the cost is spent before any action runs.
    /// </summary>
    public class BuyObjectFeature: FeatureBase {
        public BuyObjectFeature()
        {
        }
        public override void doActions(Entity entity, Callback completed = null)
        {
            // If the player cannot pay, nothing is spent, no actions run and completed is never
            // called.
            if (canDoActionsAndSpend())
            {
                base.doActions(entity, completed);
            }

        }
    }
}
