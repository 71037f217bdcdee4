/*
 * A feature is configured from JSON and then bound to an entity, where its conditions (click,
 * hover, path availability, timers, autorun) lead to running its action list. Costs are held in
 * game variables and can be checked, spent and refunded. loadFromJson must run before bind,
 * because bind, getTime and the cost setup read the stored JSON. bind registers cleanup closures
 * with the entity's FeatureCallbacks component, and unbind later invokes them. Timer tweens live
 * in a per-entity blackboard map keyed by feature id, next to a per-feature progress bar.
 */
using UnityEngine;
using System.Collections.Generic;
using ni.animation.mesh;
using ni.ui;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.utils.str;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.algo.graph;
using ni.events;
using ni.utils;
using ni.utils.math;
using ni.serialization;
using ni.utils.calc;
using ni.game.gameresources;
using ni.animation;
using Alignments;
using Effects;
using App.Editor.Events;
using App.Jobs;
using App.Cheats;
using Serialization.Values;
using ScreenEvents;

using feature_cost_t = System.Collections.Generic.List<ni.utils.calc.CalcVarBase>;

#pragma warning disable 114

namespace ni.game.logic.features
{
    public class FeatureBase
    {
        public delegate List<CalcVarBase> CostFilterDelegate(List<CalcVarBase> baseCost);
        /// <summary>
        /// When set, getCost returns this delegate's result for the loaded cost list instead of the
        /// list itself, so checks, spending and refunds all use the filtered amounts.
        /// </summary>
        public CostFilterDelegate myCostFilterDelegate;
        public delegate bool FeatureHookDelegate(EntityBase entity, FeatureBase feature, bool allConditionsCheckState);
        /// <summary>
        /// Static, so one hook applies to click conditions of every feature; it receives the block
        /// check result and its return value decides whether the actions run.
        /// </summary>
        public static FeatureHookDelegate myClickConditionHook;

        /// <summary>
        /// Shared counter that gives each new instance the next id, starting at 0 for the first one
        /// constructed.
        /// </summary>
        static int _idGenerator = 0;

        #region private

        /// <summary>
        /// Used as the key in the entity's timer map and as the suffix of the progress bar key,
        /// keeping features on one entity apart.
        /// </summary>
        private readonly int myId = _idGenerator++;

        private JsonSerializer myFeatureJson;

        protected Str myRole;
        private Str myName;
        private Str myIndicator;
        private bool myIndicatorNeedsCheckPath;
        private Str mySwitchVar;
        private Str myButtonBlockedDescription;
        private string myDescription;
        private string myPresentationName;
        private Str myIconName;
        private bool myRepeatableInMenu;

        private bool myTimerRepeatable;
        private float myTime;
        /// <summary>
        /// Set only when a timer condition's time is given as "$name"; getTime then reads the
        /// variable's current value instead of the value cached at bind.
        /// </summary>
        private Str myTimeVarName;

        /// <summary>
        /// Blackboard key that bind removes and the condition cleanup callbacks fill with
        /// str_unbinded, so the blackboard shows whether this feature is currently unbound.
        /// </summary>
        protected Str myUnbindKey;

        private int myMinLevel;

        private readonly ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
        private readonly List<CalcVarBase> myCost = new List<CalcVarBase>();

        /// <summary>
        /// When not empty, costs come from the level string named here, reloaded on every bind, and
        /// the inline "cost" string is ignored.
        /// </summary>
        protected Str myCostVarName = Str.Empty;

        private static readonly Str str_feature_timerTween = Str.create("feature_timerTween");

        private static readonly Str str_timerProgressBarHover = Str.create("hover");
        private static readonly Str str_timerProgressBarAlways = Str.create("always");
        /// <summary>
        /// Compared against "always" and "hover" when a timer starts; any other value creates no
        /// progress bar.
        /// </summary>
        protected Str myTimerProgressBarCondition = Str.Empty;

        /// <summary>
        /// Per-feature blackboard key for the timer progress bar, built in loadFromJson.
        /// </summary>
        private Str myStrWorkProgressBar = Str.Empty;

        /// <summary>
        /// Multiplies the timer duration when bind starts a timer; getTime returns the unscaled
        /// value.
        /// </summary>
        float myTimerCoeff = 1.0f;

        bool myShowPopup = true;

        #endregion private

        #region public
        public int id { get { return myId; } }

        public float timerCoeff { get { return myTimerCoeff; } set { myTimerCoeff = value; } }

        public bool repeatableInMenu { get { return myRepeatableInMenu; } }
        #endregion public

        public FeatureBase()
        {
            ;
        }

        //---------------------------------------------------------------------
        public virtual void loadFromJson(JsonSerializer featureJson)
        {
            // Includes the id so two features on one entity keep separate bars; id 3 gives
            // "workProgressBar3".
            myStrWorkProgressBar = Str.create("workProgressBar" + myId);

            myFeatureJson = featureJson;

            myName = myFeatureJson.getStr("name");
            myUnbindKey = Str.create(getName() + ".unbinded");
            myIndicator = myFeatureJson.getStr("indicator");
            myIndicatorNeedsCheckPath = myFeatureJson.getBool("indicatorNeedsCheckPath", true);
            myDescription = myFeatureJson.getString("description");
            myPresentationName = myFeatureJson.getString("presentationName");
            myRole = myFeatureJson.getStr("role");
            myIconName = myFeatureJson.getStr("iconName");

            mySwitchVar = myFeatureJson.getStr("switchvar");
            myButtonBlockedDescription = myFeatureJson.getStr("buttonBlockedDescription");
            myMinLevel = myFeatureJson.getInt("minLevel", 0);
            myRepeatableInMenu = myFeatureJson.getBool("repeatableInMenu", false);
            myShowPopup = myFeatureJson.getBool("showPopup", true);

            // Each entry becomes one action through ActionFabric, kept in JSON order; a missing
            // array leaves the feature without actions.
            JsonSerializer.Array arrayActions = myFeatureJson.getArray("actions");
            if (arrayActions != null)
            {
                for (int i = 0; i < arrayActions.size(); ++i)
                {
                    JsonSerializer actionJson = arrayActions.getItem(i);
                    myActions.Add(ActionFabric.loadFromJson(actionJson));
                }
            }

            // A non-empty costVar skips the inline parse here, and bind fills the cost list
            // through updateCostFromVar.
            myCostVarName = myFeatureJson.getStr("costVar");
            if (myCostVarName == Str.Empty)
            {
                string costString = featureJson.getString("cost");
                if (!string.IsNullOrEmpty(costString))
                {
                    // Format is "name=value;name=value", e.g. "gold=10;wood=2.5" gives two float
                    // costs of 10 and 2.5. An entry without '=' is skipped.
                    string[] costStrings = costString.Split(';');
                    foreach (string costVarString in costStrings)
                    {
                        string[] varInfo = costVarString.Split('=');
                        if (varInfo.Length < 2)
                            continue;

                        myCost.Add(new CalcVarFloat(Str.create(varInfo[0]),
                                                  NIMathUtils.ParseToFloat(varInfo[1])));
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        public bool isPopupVisible()
        {
            return myShowPopup;
        }

        //---------------------------------------------------------------------
        public int getMinLevel()
        {
            return myMinLevel;
        }

        //---------------------------------------------------------------------
        public bool checkSwitchVar()
        {
            // An empty switch var means the feature is always on. A missing variable counts as
            // off, and so does a value that converts to 0; any other value counts as on.
            if ( Str.isNullOrEmpty(mySwitchVar) == true ) return true;

            CalcVarBase varBase = GameContext.GameLogic.getVariable(mySwitchVar);
            if (varBase == null) return false;

            object val = varBase.getValue();
            if ( TypeConvert.asInt(val) == 0 ) return false;
            return true;
        }

        //---------------------------------------------------------------------
        public Str getSwitchVar()
        {
            return mySwitchVar;
        }

        //---------------------------------------------------------------------
        public void setSwitchVar(Str newValue)
        {
            mySwitchVar = newValue;
        }

        //---------------------------------------------------------------------
        public Str getButtonBlockedDescription()
        {
            return myButtonBlockedDescription;
        }

        //---------------------------------------------------------------------
        public string getIndicator()
        {
            return myIndicator.String;
        }

        //---------------------------------------------------------------------
        public string getDescription()
        {
            return myDescription;
        }

        //---------------------------------------------------------------------
        public void setDescription(string description)
        {
            myDescription = description;
        }

        //---------------------------------------------------------------------
        public string getPresentationName()
        {
            return myPresentationName;
        }

        //---------------------------------------------------------------------
        public Str getIconName()
        {
            return myIconName;
        }

        //---------------------------------------------------------------------
        public Str getName()
        {
            return myName;
        }

        //---------------------------------------------------------------------
        public float getTime()
        {
            // Priority order: a "$" time variable read live, then the time cached by bind, then
            // the first timer condition in the JSON.
            if ( Str.isNullOrEmpty(myTimeVarName) == false )
            {
                return TypeConvert.asFloat(GameContext.GameLogic.getVariable(myTimeVarName).getValue());
            }

            // myTime is set only by bind, so before bind, or when the cached time is 0, this falls
            // back to the JSON scan.
            if ( myTime != 0 ) return myTime;

            JsonSerializer.Array conditions = myFeatureJson.getArray("conditions");
            if (conditions == null) return 0;
            for ( int index = 0; index < conditions.size(); ++index)
            {
                JsonSerializer condition = conditions.getItem(index);
                Str conditionType = condition.getStr("type");
                // Only the first timer condition counts. A "$name" time reads the variable now,
                // and a plain number is read as a float.
                if (conditionType == SystemStrings.str_timer)
                {
                    string strTime = condition.getString("time");
                    if ( strTime.StartsWith("$") == true )
                    {
                        return TypeConvert.asFloat(GameContext.GameLogic.getVariable(Str.create(strTime.Substring(1))).getValue());
                    }
                    else
                    {
                        return condition.getFloat("time");
                    }
                }

            }

            return 0;
        }

        //---------------------------------------------------------------------
        public feature_cost_t getCost()
        {
            // Without a filter this returns the internal list itself, so changes a caller makes to
            // it change the feature's cost.
            if (myCostFilterDelegate != null)
            {
                return myCostFilterDelegate(myCost);
            }
            return myCost;
        }

        //---------------------------------------------------------------------
        public ActionBase getActionByType(Str actionType)
        {
            for (int index = 0; index < myActions.GetCount(); ++index)
            {
                if (myActions.GetAt(index).getType() == actionType)
                {
                    return myActions.GetAt(index);
                }
            }
            return null;
        }

        //---------------------------------------------------------------------
        public List<ActionBase> getActionsByType(Str actionType)
        {
            List<ActionBase> allActions = new List<ActionBase>();
            for (int index = 0; index < myActions.GetCount(); ++index)
            {
                if (myActions.GetAt(index).getType() == actionType)
                {
                    allActions.Add(myActions.GetAt(index));
                }
            }
            return allActions;
        }

        //---------------------------------------------------------------------
        public virtual bool canDoActions( EntityBase entity = null )
        {
            // Each cost entry must be covered by the game variable of the same name. One short
            // entry fails the whole check, and an empty cost passes.
            feature_cost_t cost = getCost();
            for ( int index = 0; index < cost.Count; ++index )
            {
                CalcVarBase var = cost[index];
                float varValueInVarContainer = TypeConvert.asFloat(GameContext.GameLogic.getVariable(var.getName()).getValue());
                if ( varValueInVarContainer < TypeConvert.asFloat(var.getValue()) )
                {
                    return false;
                }
            }

            return true;
        }

        //--------------------------------------------------------------------
        protected bool checkPath(Entity entity, Str workerRole = null)
        {
            // An entity whose actor work feature has no actors skips the path search and reports
            // only whether the cost is affordable.
            ActorWorkFeature workFeature = EntityUtils.getActorWorkFeature(entity);
            if (workFeature != null)
            {
                if (workFeature.getTotalActorsCount() == 0)
                {
                    return canDoActions();
                }
            }

            WorkerBaseFeature workFeatureOut;
            // Passes only if a path was found, a worker feature was returned with it, and the path
            // is passable.
            List<Node<SpotNode>> path = WorkerBaseFeature.findPathTo(entity, out workFeatureOut, workerRole);
            if ( path != null &&
                 workFeatureOut != null &&
                 WorkerBaseFeature.isPathPassable(path) == true )
            {
                return true;
            }

            return false;
        }

        //--------------------------------------------------------------------
        bool isHighlightActive(Entity entity)
        {
            // The highlight is on when the cost is affordable or when the blackboard holds any
            // value under str_acceptedForWork.
            WorkDataComponent blackBoardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            if ( canDoActions() == true ||
                 blackBoardComponent.data.Get(SystemStrings.str_acceptedForWork) != null)
            {
                return true;
            }

            return false;
        }

        //--------------------------------------------------------------------
        protected void updateHighlight( Entity entity,
                                  MeshAnimator animator,
                                  Str trueSequence, 
                                  Str falseSequence )
        {
            // Skips animators that are no longer alive, since the repeating indicator job may
            // outlive them.
            if (animator.isAlive() == false) return;

            if ( isHighlightActive(entity) == true )
            {
                animator.setSequence(trueSequence, false);
            }
            else
            {
                animator.setSequence(falseSequence, false);
            }
        }

        //---------------------------------------------------------------------
        public bool canDoActionsAndSpend()
        {
            // Checks every entry before deducting any, so nothing is spent unless all are
            // affordable. Example: cost gold=10, wood=2 with gold 15 and wood 1 fails and leaves
            // gold at 15.
            feature_cost_t cost = getCost();
            for ( int index = 0; index < cost.Count; ++index )
            {
                CalcVarBase var = cost[index];
                float varValueInVarContainer = TypeConvert.asFloat(GameContext.GameLogic.getVariable(var.getName()).getValue());
                if ( varValueInVarContainer < TypeConvert.asFloat(var.getValue()) )
                {
                    return false;
                }
            }

            // Second pass: decrements each named game variable by its cost amount.
            for ( int index = 0; index < cost.Count; ++index )
            {
                CalcVarBase var = cost[index];
                CalcVarBase varInVarContainer = GameContext.GameLogic.getVariable(var.getName());
                varInVarContainer.dec( TypeConvert.asFloat(var.getValue()) );
            }

            return true;
        }

        //---------------------------------------------------------------------
        public bool refundCost()
        {
            // Adds back the amounts getCost returns now. If the filter delegate changed since
            // spending, the refund follows the current filter. Always returns true.
            feature_cost_t cost = getCost();
            for (int index = 0; index < cost.Count; ++index)
            {
                CalcVarBase var = cost[index];
                CalcVarBase varInVarContainer = GameContext.GameLogic.getVariable(var.getName());
                varInVarContainer.inc( TypeConvert.asFloat(var.getValue()) );
            }

            return true;
        }

        //---------------------------------------------------------------------
        public virtual void doActions(Entity entity, Callback completed = null)
        {
            // A null callback is replaced by a no-op, so processAllActions always receives a
            // callable completion.
            if (completed == null)
            {
                completed = () => { };
            }
            ActionBase.processAllActions(this, myActions, entity, completed);
        }

        //---------------------------------------------------------------------
        public bool hasActions()
        {
            return !(myActions.IsEmpty());
        }

        //---------------------------------------------------------------------
        public virtual void bind( Entity entity )
        {
            // Cleanup closures for each condition and for the indicator are registered on this
            // component under this feature and run by unbind.
            FeatureCallbacks gameObjectDescriptorComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);

            // Reloads the cost list from the level string on each bind, so a rebind picks up the
            // current level's cost.
            if (myCostVarName != Str.Empty)
            {
                updateCostFromVar();
            }

            if ( Str.isNullOrEmpty(myIndicator) == false )
            {
                setupIndicator(entity, gameObjectDescriptorComponent);
            }

            WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

            // Conditions are handled in JSON order. Triggers (click, hover, checkPath listener)
            // evaluate the shared block when they fire. isEnoughResources and checkPath add
            // delegate conditions that are re-evaluated on every trigger check.
            JsonSerializer.Array conditions = myFeatureJson.getArray("conditions");
            if (conditions != null)
            {
                // Local to this bind; it stays reachable only through the Condition closures
                // registered below.
                ConditionBlock conditionBlock = new ConditionBlock();
                for (int index = 0; index < conditions.size(); ++index)
                {
                    JsonSerializer condition = conditions.getItem(index);
                    Str conditionType = condition.getStr("type");
                    // A blackboard gate is evaluated once, here at bind, not at trigger time. When
                    // it fails, the loop breaks: later conditions are never set up, while those
                    // already set up stay active.
                    if (conditionType == SystemStrings.str_blackboard)
                    {
                        Str varName = condition.getStr("var");
                        // A missing or non-string value becomes null and is compared as null.
                        string blackBoardVar = blackboardComponent.data.Get(varName) as string;
                        // With op "!=" and value "done", setup stops if the blackboard var equals
                        // "done". Any other op is treated as equality, stopping when the values
                        // differ.
                        if ( condition.getString("op") == "!=" )
                        {
                            bool stopCondition = blackBoardVar == condition.getString("value");
                            if (stopCondition == true) break;
                        }
                        else
                        {
                            bool stopCondition = blackBoardVar != condition.getString("value");
                            if (stopCondition == true) break;
                        }
                    }
                    else if (conditionType == SystemStrings.str_isEnoughResources)
                    {
                        // Re-checks affordability each time a trigger evaluates the block, so a
                        // resource change between triggers counts.
                        Condition cond = new Condition(conditionBlock, () =>
                        {
                            if (canDoActions())
                            {
                                return true;
                            }
                            return false;
                        });
                        cond.type = conditionType;
                    }
                    else if (conditionType == SystemStrings.str_checkPath)
                    {
                        Str targetRole = condition.getStr("targetRole");

                        Condition cond = new Condition(conditionBlock,
                        delegate
                        {
                            // Uses only the first entity with the target role. With none, the
                            // condition fails, and it also fails when the path from that entity to
                            // this one is not passable.
                            List<Entity> entities = GameContext.ObjectDescriptors.getEntitiesWithRole(targetRole);
                            if (entities != null && entities.Count > 0)
                            {
                                EntityBase targetBuilding = entities[0];
                                List<Node<SpotNode>> path = WorkerBaseFeature.findPath(targetBuilding, entity, null);
                                if (WorkerBaseFeature.isPathPassable(path))
                                {
                                    return true;
                                }
                            }

                            return false;
                        });
                        cond.type = conditionType;

                        // Declared before assignment so the listener lambda can reach its own
                        // holder and unlisten.
                        IListenerHolder checkPathListenerHolder = null;
                        checkPathListenerHolder = GameContext.Events.registerListener(delegate (ActionEvent evt)
                        {
                            // Nothing is checked at bind; only these two events re-check the
                            // block. On the first pass the listener removes itself before running
                            // the actions, so this trigger runs them at most once per bind.
                            if ( evt.ACTION == "SpotUnblocked" ||
                                 evt.ACTION == "gameplay:started")
                            {
                                if (cond.checkAllConditions())
                                {
                                    if (checkPathListenerHolder != null)
                                    {
                                        checkPathListenerHolder.unlisten();
                                    }
                                    doActions( entity, null );
                                }
                            }

                        });

                        // On unbind, marks the feature unbound and drops the event listener.
                        gameObjectDescriptorComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.data.Put(myUnbindKey, SystemStrings.str_unbinded);
                            checkPathListenerHolder.unlisten();
                        });
                    }
                    else if( conditionType == SystemStrings.str_click )
                    {
                        MeshAnimationState gameObject = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                        MeshAnimator animator = gameObject.meshAnimator;
                        animator.addCollider();
                        // Default condition: it passes only during its own click check, so a click
                        // combined with isEnoughResources runs the actions only when the cost is
                        // affordable.
                        Condition cond = new Condition(conditionBlock, null);
                        cond.type = conditionType;
                        Callback leftButtonClickListenerHolder = new Callback(() =>
                        {
                            bool allCheckPass = cond.checkAllConditions();
                            bool satisfied = allCheckPass;
                            // When the static hook is set, its return value replaces the block
                            // result, so it can both allow and block the actions.
                            if (myClickConditionHook != null)
                            {
                                satisfied = myClickConditionHook(entity, this, allCheckPass);
                            }
                            if (satisfied)
                            {
                                doActions( entity, null );
                            }
                        });
                        animator.addLBClickListener( leftButtonClickListenerHolder );

                        // Removes the collider and the left-click listener added above, also
                        // clears the right-click listener, and sets runAtUpdatersList on the
                        // entity's ClickComponent.
                        gameObjectDescriptorComponent.AddCallback( this, () =>
                        {
                            blackboardComponent.data.Put(myUnbindKey, SystemStrings.str_unbinded);
                            animator.removeCollider();
                            animator.removeLBClickListener(leftButtonClickListenerHolder);
                            animator.setRBClickListener(null);

                            ClickComponent clickableComponent = entity.GetComponent<ClickComponent>(ClickComponent.TypeIndex);
                            clickableComponent.runAtUpdatersList = true;
                        });
                    }
                    else if( conditionType == SystemStrings.str_hoverEnter ||
                             conditionType == SystemStrings.str_hoverEnterOnce )
                    {
                        MeshAnimationState gameObject = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                        BaseObject animator = gameObject.meshAnimator;
                        animator.addCollider();
                        Condition cond = new Condition(conditionBlock, null);
                        cond.type = conditionType;
                        // Declared as null first so the lambda can remove itself in the once
                        // variant.
                        Callback hoverDelegate = null;
                        hoverDelegate = new Callback(() =>
                        {
                            // Fired on every hover enter, before and regardless of the condition
                            // check, with the animator's name appended to the action.
                            GameContext.Events.fireEvent( new ActionEvent("hoverEnterCondition:" + animator.getName()) );

                            // The check and the actions are queued on PrimaryTicker with delay 0,
                            // so they run from the ticker rather than inside the hover callback.
                            GameContext.PrimaryTicker.Add(0, () =>
                            {
                                if (cond.checkAllConditions() == true )
                                {
                                    doActions( entity, null );
                                }
                            },
                            "actions", false, 0 );

                            // The once variant unsubscribes at the first hover, whether or not the
                            // queued check later passes.
                            if ( conditionType == SystemStrings.str_hoverEnterOnce )
                            {
                                animator.removeOnHoverEnterDelegate(hoverDelegate);
                            }
                        });
                        animator.addOnHoverEnterDelegate(hoverDelegate);

                        gameObjectDescriptorComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.data.Put(myUnbindKey, SystemStrings.str_unbinded);
                            animator.removeOnHoverEnterDelegate(hoverDelegate);
                        });
                    }
                    else if (conditionType == SystemStrings.str_hoverLeave)
                    {
                        MeshAnimationState gameObject = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                        BaseObject animator = gameObject.meshAnimator;
                        animator.addCollider();
                        Condition cond = new Condition(conditionBlock, null);
                        cond.type = conditionType;
                        Callback hoverDelegate = new Callback(() =>
                        {
                            // Same deferred check as hover enter, without the event and without a
                            // once variant.
                            GameContext.PrimaryTicker.Add(0, () =>
                            {
                                if (cond.checkAllConditions() == true)
                                {
                                    doActions( entity, null );
                                }
                            }, "actions", false, 0);
                        });
                        animator.addOnHoverLeaveDelegate(hoverDelegate);

                        gameObjectDescriptorComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.data.Put(myUnbindKey, SystemStrings.str_unbinded);
                            animator.removeOnHoverLeaveDelegate(hoverDelegate);
                        });
                    }
                    else if ( conditionType == SystemStrings.str_timer )
                    {
                        // Timer settings are stored on the feature itself, so a second timer
                        // condition overwrites those of the first.
                        myTimerRepeatable = condition.getBool( "repeat", false );

                        myTimerProgressBarCondition = condition.getStr("progressBarCondition");

                        string strTime = condition.getString("time");
                        // A "$name" time reads the variable now and keeps its name, so getTime
                        // later returns the variable's current value.
                        if (strTime.StartsWith("$"))
                        {
                            myTimeVarName = Str.create(strTime.Substring(1));
                            myTime = TypeConvert.asFloat( GameContext.GameLogic.getVariable(myTimeVarName).getValue() );
                        }
                        else
                        {
                            myTime = condition.getFloat("time");
                        }

                        // Example: time 10 with timerCoeff 0.5 gives a tween of 5, while getTime
                        // still reports 10.
                        float time = myTimerCoeff * myTime;

                        // Keys are the checkpoint "value" fields. SortedDictionary.Add throws on a
                        // repeated value, so each checkpoint value must be unique.
                        SortedDictionary<float, Callback> timerCheckpoints = new SortedDictionary<float, Callback>();

                        JsonSerializer.Array checkpointsArray = condition.getArray("checkpoints");
                        if ( checkpointsArray != null )
                        {
                            for( int cpIdx = 0; cpIdx < checkpointsArray.size(); ++cpIdx )
                            {
                                JsonSerializer cp = checkpointsArray.getItem(cpIdx);
                                ActionList<ActionBase> checkpointActions = new ActionList<ActionBase>(8);
                                float value = cp.getFloat("value");
                                JsonSerializer.Array arrayActions = cp.getArray("actions");
                                if (arrayActions != null)
                                {
                                    for (int actionsIdx = 0; actionsIdx < arrayActions.size(); ++actionsIdx)
                                    {
                                        JsonSerializer actionJson = arrayActions.getItem(actionsIdx);
                                        checkpointActions.Add(ActionFabric.loadFromJson(actionJson));
                                    }
                                }

                                // Each checkpoint runs its own action list with a no-op
                                // completion, separate from the feature's main actions.
                                timerCheckpoints.Add(value, () =>
                                {
                                    ActionBase.processAllActions(this, checkpointActions, entity, () => { });
                                });
                            }
                        }

                        // The timer starts at bind and is not gated by the condition block. On
                        // completion the actions run; a non-repeating timer also removes its
                        // progress bar and timer map entry, while a repeating one keeps them.
                        createTimerTween(entity, time, myTimerRepeatable, timerCheckpoints, () =>
                        {
                            doActions( entity, null );
                            if (myTimerRepeatable == false)
                            {
                                removeTimer(blackboardComponent, myId, myStrWorkProgressBar);
                            }
                        }); 

                        // Unbind cancels the tween, which also removes the progress bar and the
                        // timer entry.
                        gameObjectDescriptorComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.data.Put(myUnbindKey, SystemStrings.str_unbinded);
                            cancelTimerTween(entity);
                        });
                    }
                    else if (conditionType == SystemStrings.str_autorun)
                    {
                        // Runs the actions right away during bind, in JSON order relative to the
                        // other conditions.
                        doActions(entity, null);
                    }
                }
            }

            // Runs last and clears the unbound mark. This happens even when a blackboard gate
            // broke the loop or the JSON has no conditions.
            blackboardComponent.data.Remove(myUnbindKey);
        }

        //---------------------------------------------------------------------
        private void setupIndicator(Entity entity, FeatureCallbacks gameObjectDescriptorComponent)
        {
            // The resource is cast to MeshAnimator and starts on the idle0 sequence, attached to
            // the entity's object as a reference part.
            MeshAnimator indicator = (MeshAnimator)(AnimatorRegistry.createFromResource(myIndicator));
            indicator.setSequence(SystemStrings.str_idle0);

            TransformComponent transformListenersComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            BaseObject gameObject = transformListenersComponent.getBaseObject();
            gameObject.addReferencePart(SystemStrings.str_indicator, indicator);
            Job job = null;

            IListenerHolder indicatorListenerHolder = null;
            // When the path must be checked and is blocked now, highlight updates wait for an
            // event that unblocks it. Otherwise the repeating job starts immediately.
            if (myIndicatorNeedsCheckPath == true && checkPath(entity) == false)
            {
                indicatorListenerHolder = GameContext.Events.registerListener(delegate (ActionEvent evt)
                {
                    if (evt.ACTION.Equals("SpotUnblocked") ||
                        evt.ACTION.Equals("registerWorkerRole"))
                    {
                        // After the first event with a passable path, the job starts and the
                        // listener removes itself, so only one job is created.
                        if (checkPath(entity) == true)
                        {
                            // Repeating job with interval 250 that switches between idle1 and
                            // idle0 as the highlight state changes.
                            job = GameContext.SecondaryTicker.Add(250, () =>
                            {
                                updateHighlight(entity, indicator, SystemStrings.str_idle1, SystemStrings.str_idle0);
                            },
                            "updateBuildingIndicator", true, 0);
                            if (indicatorListenerHolder != null)
                            {
                                indicatorListenerHolder.unlisten();
                            }
                        }
                    }
                });
            }
            else
            {
                job = GameContext.SecondaryTicker.Add(250, () =>
                {
                    updateHighlight(entity, indicator, SystemStrings.str_idle1, SystemStrings.str_idle0);
                },
                "updateBuildingIndicator", true, 0);
            }

            // Cleanup stops the listener and the job and detaches the part. Destruction is queued
            // on the ticker and guarded by isAlive.
            gameObjectDescriptorComponent.AddCallback(this, () =>
            {
                if (indicatorListenerHolder != null)
                {
                    indicatorListenerHolder.unlisten();
                }
                GameContext.SecondaryTicker.Cancel(job);
                gameObject.removeReferencePart(SystemStrings.str_indicator);
                GameContext.SecondaryTicker.Add(0, () =>
                {
                    if (indicator.isAlive())
                    {
                        indicator.destroy();
                    }
                }, "destroy indicator", false, 0);
            });
        }

        //---------------------------------------------------------------------
        private void updateCostFromVar()
        {
            // Clearing first keeps repeated binds from stacking costs. An empty level string
            // leaves no cost, so canDoActions then passes.
            myCost.Clear();
            LevelObject levelObject = LevelObject.getLevelObject();
            Str levelCost = levelObject.getLevelString(myCostVarName);

            if (levelCost != Str.Empty)
            {
                // Same "name=value;name=value" format as the inline cost; entries without '=' are
                // skipped.
                string[] costStrings = levelCost.String.Split(';');
                foreach (string costVarString in costStrings)
                {
                    string[] varInfo = costVarString.Split('=');
                    if (varInfo.Length < 2)
                        continue;

                    myCost.Add(new CalcVarFloat(Str.create(varInfo[0]),
                                              NIMathUtils.ParseToFloat(varInfo[1])));
                }
            }
        }


        //---------------------------------------------------------------------
        private void setupTimerProgressBar( Entity entity,
                                            Str timerCondition )
        {
            TransformComponent transformListenersComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            FeatureCallbacks gameObjectDescriptorComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

            // "always" shows the bar at full alpha for the whole timer. "hover" starts it hidden
            // and fades it in and out on hover.
            if (timerCondition.Equals(str_timerProgressBarAlways) )
            {
                ProgressBarControl control = createProgressBar( entity, blackboardComponent, myStrWorkProgressBar );  
                control.setAlpha(1.0f);
            }
            else if (timerCondition.Equals(str_timerProgressBarHover) )
            {
                ProgressBarControl control = createProgressBar( entity, blackboardComponent, myStrWorkProgressBar);
                control.setAlpha(0.0f);

                BaseObject gameObject = transformListenersComponent.getBaseObject();
                gameObject.addCollider();

                // Each hover handler first destroys the opposite fade tween so that show and hide
                // do not run at the same time; the work is queued on PrimaryTicker.
                Callback hoverEnterDelegate = new Callback(() =>
                {
                    GameContext.PrimaryTicker.Add(0, () =>
                    {
                        EntityUtils.destroyTweenFromTweenComponent(control.getEntity(), SystemStrings.str_tweenHideProgressBar);

                        Tween showProgressBarTween = setupShowProgressBarTween(control);
                        TweenManager.Add(showProgressBarTween);
                    }, "show PBar", false, 0);
                });
                gameObject.addOnHoverEnterDelegate(hoverEnterDelegate);

                Callback hoverLeaveDelegate = new Callback(() =>
                {
                    GameContext.PrimaryTicker.Add(0, () =>
                    {
                        EntityUtils.destroyTweenFromTweenComponent(control.getEntity(), SystemStrings.str_tweenShowProgressBar);

                        Tween hideProgressBarTween = setupHideProgressBarTween(control);
                        TweenManager.Add(hideProgressBarTween);
                    }, "hide PBar", false, 0);
                });
                gameObject.addOnHoverLeaveDelegate(hoverLeaveDelegate);

                // This cleanup removes the tweens and hover delegates only; the bar itself goes
                // away through removeTimer when the timer is cancelled or finishes.
                gameObjectDescriptorComponent.AddCallback(this, () =>
                {
                    EntityUtils.destroyTweenFromTweenComponent(control.getEntity(), SystemStrings.str_tweenHideProgressBar);
                    EntityUtils.destroyTweenFromTweenComponent(control.getEntity(), SystemStrings.str_tweenShowProgressBar);
                    blackboardComponent.data.Put(myUnbindKey, SystemStrings.str_unbinded);
                    gameObject.removeOnHoverEnterDelegate(hoverEnterDelegate);
                    gameObject.removeOnHoverLeaveDelegate(hoverLeaveDelegate);
                });
            }
        }

        //---------------------------------------------------------------------
        private Tween setupShowProgressBarTween(ni.ui.ProgressBarControl progressBar)
        {
            Tween showProgressBarTween = EntityUtils.getTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar);

            if (showProgressBarTween == null)
            {
                // With no stored tween, creates a fade of length 0.3 from the current alpha to 1
                // and stores it on the progress bar entity under the show key.
                showProgressBarTween = new FloatTween(0.3f, progressBar.getAlpha(), 1.0f, EaseCurves3.Calculate,
                                          delegate (object value)
                                          {
                                              progressBar.setAlpha((float)value);
                                          },
                                          false);
                EntityUtils.addTweenToTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenShowProgressBar, showProgressBarTween);
            }

            // Removing the tween and resetting it lets the caller's TweenManager.Add start it from
            // the beginning instead of adding a running instance again.
            TweenManager.Remove(showProgressBarTween);
            showProgressBarTween.Reset();
            return showProgressBarTween;
        }

        //---------------------------------------------------------------------
        private Tween setupHideProgressBarTween(ni.ui.ProgressBarControl progressBar)
        {
            Tween hideProgressBarTween = EntityUtils.getTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar);

            if (hideProgressBarTween == null)
            {
                // With no stored tween, creates a fade of length 0.3 from the current alpha to 0
                // and stores it under the hide key.
                hideProgressBarTween = new FloatTween(0.3f, progressBar.getAlpha(), 0.0f, EaseCurves2.EaseOut,
                                          delegate (object value)
                                          {
                                              progressBar.setAlpha((float)value);
                                          },
                                          false);
                EntityUtils.addTweenToTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar, hideProgressBarTween);
            }

            TweenManager.Remove(hideProgressBarTween);
            hideProgressBarTween.Reset();
            return hideProgressBarTween;
        }

        //---------------------------------------------------------------------
        static void removeProgressBar(          WorkDataComponent blackboardComponent, 
                                       Str            strWorkProgressBar )
        {
            // No-op when this feature has no bar. Otherwise the bar is deactivated, returned to
            // the pool, and its key removed.
            ProgressBarControl progressBarControl = blackboardComponent.data.Get(strWorkProgressBar) as ProgressBarControl;
            if (progressBarControl != null)
            {
                progressBarControl.setActive(false);
                ProgressBarControl.pushToPool(progressBarControl);
                blackboardComponent.data.Remove(strWorkProgressBar);
            }
        }

        //---------------------------------------------------------------------
        static void updateProgressBar(          WorkDataComponent blackboardComponent, 
                                       float          currentWorkPercentage,
                                       Str            strWorkProgressBar)
        {
            // Called with each progress value from the timer tween and applied without animation.
            // It does nothing when no bar was created for this feature.
            ProgressBarControl progressBarControl = blackboardComponent.data.Get(strWorkProgressBar) as ProgressBarControl;
            if (progressBarControl != null)
            {
                progressBarControl.setValue(currentWorkPercentage, animationRequired: false);
            }
        }

        //---------------------------------------------------------------------
        static ProgressBarControl createProgressBar( Entity entity, 
                                                            WorkDataComponent blackboardComponent,
                                                            Str strWorkProgressBar  )
        {
            // Taken from the pool and stored under the per-feature key, so updateProgressBar and
            // removeProgressBar can find it.
            ProgressBarControl progressBarControl = ProgressBarControl.getFromPool("UnitWorkProgressBarControl");
            progressBarControl.setActive(true);
            blackboardComponent.data.Put( strWorkProgressBar, progressBarControl );
            TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            // Placed at the entity's x and y rounded to 2 digits, raised by 0.08 on y, at fixed
            // depth 650.
            progressBarControl.transform.position = new Vector3(NIMathUtils.roundXdigits(transform.x, 2),
                                                                                             NIMathUtils.roundXdigits(transform.y, 2) + 0.08f,
                                                                                             650.0f);

            return progressBarControl;
        }

        //---------------------------------------------------------------------
        public bool isTimerRepeatable()
        {
            return myTimerRepeatable;
        }

        //---------------------------------------------------------------------
        public bool hasTimerTween( Entity entity )
        {
            WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            // True while the entity's timer map holds a tween for this feature's id.
            return !(getTimerTweenForFeature(blackboardComponent, myId) == null);
        }

        //---------------------------------------------------------------------
        protected void createTimerTween(Entity entity, 
                                              float        time, 
                                              bool         isRepeatable, 
                                              SortedDictionary<float, Callback> timerCheckpoints,
                                              Callback     tweenCompletedDelegate )
        {
            WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            // Progress values go to this feature's bar, and completion calls the given delegate;
            // repeat and checkpoints are passed through.
            TimerTween timerTween = new TimerTween(
                                time, 
                                /*externalDelegate = */ (float value) =>
                                {
                                    updateProgressBar(blackboardComponent, value, myStrWorkProgressBar);
                                }, 
                                tweenCompletedDelegate,
                                isRepeatable,
                                timerCheckpoints);

            // Started before it is registered and before the bar exists, so progress reported in
            // between finds no bar and is ignored.
            timerTween.start();

            addTimer(blackboardComponent, myId, timerTween);
            setupTimerProgressBar(entity, myTimerProgressBarCondition);
        }

        //---------------------------------------------------------------------
        public void cancelTimerTween( Entity entity )
        {
            WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
            // No-op when this feature has no timer. Otherwise the tween is stopped and its bar and
            // map entry removed.
            TimerTween timerTween = getTimerTweenForFeature(blackboardComponent, myId);
            if ( timerTween != null )
            {
                timerTween.stop();
                removeTimer( blackboardComponent, myId, myStrWorkProgressBar );
            }
        } 

        //---------------------------------------------------------------------
        public virtual void unbind(Entity entity)
        {
            FeatureCallbacks gameObjectDescriptorComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            // Runs the cleanup closures bind and setupIndicator registered for this feature, which
            // undo listeners, colliders, timers and the indicator.
            gameObjectDescriptorComponent.InvokeFeature(this);
        }

        //---------------------------------------------------------------------
        void addTimer(WorkDataComponent blackboardComponent, int id, TimerTween job)
        {
            // One map per entity, stored on the blackboard and created on first use, shared by all
            // its features and keyed by feature id.
            LookupMap<int, TimerTween> timersJob = blackboardComponent.data.Get(str_feature_timerTween) as LookupMap<int, TimerTween>;
            if ( timersJob == null)
            {
                timersJob = new LookupMap<int, TimerTween>();
                blackboardComponent.data.Put(str_feature_timerTween, timersJob);
            }

            timersJob.Put(id, job);
        }

        //---------------------------------------------------------------------
        static void removeTimer(WorkDataComponent blackboardComponent, int id, Str strWorkProgressBar)
        {

            // The bar is removed before the map entry; both steps are skipped when missing.
            removeProgressBar(blackboardComponent, strWorkProgressBar);

            LookupMap<int, TimerTween> timersJobDictionary = blackboardComponent.data.Get(str_feature_timerTween) as LookupMap<int, TimerTween>;
            if ( timersJobDictionary != null)
            {
                timersJobDictionary.Remove(id);
                // An empty map is removed from the blackboard, so later lookups return null
                // through the missing-map path.
                if (timersJobDictionary.Count == 0)
                {
                    blackboardComponent.data.Remove(str_feature_timerTween);
                }
            }
        }

        //---------------------------------------------------------------------
        public static TimerTween getTimerTweenForFeature(WorkDataComponent blackboardComponent, int id)
        {
            // Public and static, so code holding a feature id can look up its timer on any
            // entity's blackboard; returns null when the entity has no timer map.
            LookupMap<int, TimerTween> timersJob = blackboardComponent.data.Get(str_feature_timerTween) as LookupMap<int, TimerTween>;
            if (timersJob != null)
            {
                return timersJob.Get(id);
            }
            return null;
        }
    }
}
