/*
 * Writes a string value under a work-data key, either on the owner entity or on an entity that the
 * owner's work data references. It can remove myVar first, then runs the nested actions on that
 * target entity. The caller's completion is handed to those nested actions, so this action
 * finishes when they do. Every other path completes immediately.
 */
using Alignments;
using App.Editor.Events;
using App.Jobs;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Serialization.Values;

namespace ni.game.logic.actions
{
    public class WriteBlackboardAction : ActionBase
    {
        #region Methods

        #region Constructors

        public WriteBlackboardAction() { }

        #endregion

        #region ActionBase impl

        public override ActionBase createInstance()
        {
            return new WriteBlackboardAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);

            myVar = actionJson.getStr("var");
            myIsClear = actionJson.getBool("clear", false);

            myActionTarget = actionJson.getStr("actionTarget");
            myVarName = actionJson.getStr("varName");
            // The value is kept as a plain string; an absent key gives an empty string.
            myVarValue = actionJson.getString("varValue", string.Empty);

            JsonSerializer.Array tmpActions = actionJson.getArray("actions");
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
                WorkDataComponent blackboard = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                if (blackboard != null)
                {
                    Entity targetEntity;
                    // The byVar target looks up the target entity under myVar in the owner's work
                    // data; any other target string makes the owner its own target.
                    if(myActionTarget == SystemStrings.str_byVar)
                    {
                        targetEntity = blackboard.data.Get(myVar) as Entity;
                    } else
                    {
                        targetEntity = entity;
                    }
                    
                    if (targetEntity != null)
                    {
                        WorkDataComponent writeBlackboard;
                        if(myActionTarget == SystemStrings.str_byVar)
                        {
                            writeBlackboard = targetEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                        } else
                        {
                            writeBlackboard = blackboard;
                        }

                        if(writeBlackboard != null)
                        {
                            // The clear step removes myVar from the blackboard being written,
                            // which in byVar mode is the target's own data. Because removal
                            // precedes Put, a myVarName equal to myVar keeps the new value.
                            if (myIsClear)
                            {
                                writeBlackboard.data.Remove(myVar);
                            }

                            writeBlackboard.data.Put(myVarName, myVarValue);
                        }
                        // Nested actions run even when the target has no work data to write. The
                        // return hands completion to them and avoids calling complete a second
                        // time.
                        ActionBase.processAllActions(feature, myActions, targetEntity, complete);
                        return;
                    }
                }
            }
            // Reached when the conditions fail, the owner has no work data, or no target entity is
            // found.
            complete();
        }
        #endregion

        #endregion

        #region Members

        private Str myVar;
        private Str myActionTarget;
        private Str myVarName;
        private string myVarValue;
        private bool myIsClear;
        private readonly ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
        #endregion
    }
}
