/*
 * Base class for data-driven actions, and the runner that executes an action list one step at a
 * time. loadFromJson reads the common fields and builds optional conditions whose delegates read
 * the entity stored by checkAllConditions, so conditions only work when checked through that
 * method. Subclasses override createInstance, loadFromJson and process, and process signals its
 * end through the complete callback. processAllActions walks a list asynchronously on the
 * SecondaryTicker, and addBlackboardValue writes key=value pairs into an entity's
 * WorkDataComponent.
 */
using System;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class ActionBase
    {
        private Str myType;
        private static readonly Str str_hasLabel = Str.create("hasLabel");
        private static readonly Str str_BlackboardContainsKey = Str.create("blackboardContainsKey");
        private static readonly Str str_BlackboardNotContainsKey = Str.create("blackboardNotContainsKey");
        protected string myBlackboard;
        protected string myNewBlackboard;
        protected Str myObjName;

        protected readonly ConditionBlock myConditionBlock = new ConditionBlock();
        private Entity myEntity;
        /// <summary>
        /// Set by checkAllConditions just before the condition delegates run; each delegate reads
        /// it at check time rather than capturing an entity at load time.
        /// </summary>
        private Entity _entityForConditions;

        public ActionBase()
        {
        }

        public void setType(Str actionType)
        {
            myType = actionType;
        }

        public Str getType()
        {
            return myType;
        }

        public Str getObjName()
        {
            return myObjName;
        }

        public virtual ActionBase createInstance()
        {
            return new ActionBase();
        }

        public virtual void loadFromJson(JsonSerializer actionJson)
        {
            myBlackboard = actionJson.getString("blackboard", string.Empty);
            myNewBlackboard = actionJson.getString("newBlackboard", string.Empty);

            myObjName = actionJson.getStr("objName", Str.Empty);

            // Conditions are optional, and condition types other than the three below are skipped
            // without error.
            JsonSerializer.Array conditions = actionJson.getArray("conditions");
            if (conditions != null)
            {
                for (int i = 0; i < conditions.size(); i++)
                {
                    JsonSerializer condition = conditions.getItem(i);

                    Str type = condition.getStr("type");

                    // Each recognised type builds a Condition on myConditionBlock; when no entity
                    // is set, hasLabel passes, blackboardContainsKey fails and
                    // blackboardNotContainsKey passes.
                    if (type == str_hasLabel)
                    {
                        Str label = condition.getStr("label");

                        new Condition(myConditionBlock, delegate
                            {
                                if (_entityForConditions != null)
                                {
                                    return EntityTagger.IsTagged(_entityForConditions, label);
                                }

                                return true;
                            }).type = type;
                    }
                    else if (type == str_BlackboardContainsKey)
                    {
                        Str key = condition.getStr("key");

                        new Condition(myConditionBlock, delegate
                        {
                            if (_entityForConditions != null)
                            {
                                return EntityUtils.getObjectFromBlackboard(_entityForConditions, key) != null;
                            }

                            return false;
                        }).type = type;
                    }
                    else if (type == str_BlackboardNotContainsKey)
                    {
                        Str key = condition.getStr("key");

                        new Condition(myConditionBlock, delegate
                        {
                            if (_entityForConditions != null)
                            {
                                return EntityUtils.getObjectFromBlackboard(_entityForConditions, key) == null;
                            }

                            return true;
                        }).type = type;
                    }
                }
            }
        }

        public bool checkAllConditions(Entity targetEntity)
        {
            _entityForConditions = targetEntity;

            return myConditionBlock.checkAllConditions();
        }

        /// <summary>
        /// The base does nothing and never calls complete, so a subclass must call complete for
        /// processAllActions to move on to the next action.
        /// </summary>
        public virtual void process(FeatureBase feature, Entity entity, Callback complete)
        {
        }

        protected static void addBlackboardValue(EntityBase caller, EntityBase entity, string blackboardString, bool forCreatedObject)
        {
            // Splits a list such as target=this;count=3 into pairs; each pair is handled on its
            // own, and malformed pairs are skipped.
            string[] blackboardParts = blackboardString.Split(';');
            for (int i = 0; i < blackboardParts.Length; i++)
            {
                _addBlackboardValue(caller, entity, blackboardParts[i], forCreatedObject);
            }
        }

        private static void _addBlackboardValue(EntityBase caller, EntityBase newEntity, string blackboardString, bool forCreatedObject)
        {
            // parseBlackboard returns null unless the text splits into exactly two parts on '=',
            // so a=b=c or a bare key is ignored.
            string[] blackboardPart = parseBlackboard(blackboardString);
            if (blackboardPart != null)
            {
                WorkDataComponent component = null;
                // Writes go to the new entity's blackboard when forCreatedObject is set and to the
                // caller's otherwise; an entity without a WorkDataComponent gets nothing.
                if (forCreatedObject)
                {
                    component = newEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                }
                else
                {
                    component = caller.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                }

                if (component != null)
                {
                    object value;
                    // Value forms: $blackboard.owner copies the caller's owner entry, this stores
                    // the caller, new stores the new entity, and anything else, such as 3, is
                    // stored as the plain string.
                    int ind = blackboardPart[1].IndexOf("$blackboard.");
                    if (ind != -1)
                    {
                        // value equals $blackboard.[key_name]
                        string keyStr = blackboardPart[1].Substring("$blackboard.".Length);
                        WorkDataComponent callerBlackboard = caller.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

                        value = callerBlackboard.data.Get(Str.create(keyStr));
                    }
                    else if (blackboardPart[1] == "this")
                    {
                        value = caller;
                    }
                    else if (blackboardPart[1] == "new")
                    {
                        value = newEntity;
                    }
                    else
                    {
                        value = blackboardPart[1];
                    }

                    component.data.Put(Str.create(blackboardPart[0]), value);
                }
            }
        }

        private static string[] parseBlackboard(string blackboard)
        {
            if (!string.IsNullOrEmpty(blackboard))
            {
                string[] blackboardPart = blackboard.Split('=');
                if (blackboardPart.Length == 2)
                {
                    return blackboardPart;
                }
            }

            return null;
        }

        private static void iterateActions(FeatureBase feature, ActionList<ActionBase> actions, int index, Entity entity, Callback complete)
        {
            try
            {
                // The callback schedules the next index with delay 0 instead of calling it
                // directly, so the next action runs from a ticker job rather than inside this
                // callback.
                actions.GetAt(index).process(feature, entity, delegate
                {
                    int actionToExecute = index + 1;

                    if (actionToExecute < actions.GetCount())
                    {
                        GameContext.SecondaryTicker.Add(0, delegate
                        {
                            iterateActions(feature, actions, actionToExecute, entity, complete);
                        }, "iterateActions");
                    }
                    else
                    {
                        complete();
                    }
                });
            }
            catch(Exception e)
            {
                // If process throws, the error is registered and complete is called at once, so
                // the remaining actions in the list are skipped.
                GameContext.Errors.registerException(e);

                complete();
            }
        }

        public static void processAllActions(FeatureBase feature, ActionList<ActionBase> actions, Entity entity, Callback complete)
        {
            // An empty list completes synchronously; otherwise even the first action starts from a
            // ticker job. With 3 actions, indices 0, 1 and 2 run in turn, and complete is called
            // after the last one finishes.
            if (actions.GetCount() > 0)
            {
                GameContext.SecondaryTicker.Add(0, delegate
                {
                    iterateActions(feature, actions, 0, entity, complete);
                }, "iterateActions");
            }
            else
            {
                complete();
            }
        }
    }
}
