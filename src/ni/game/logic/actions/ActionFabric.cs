/*
 * Builds actions from JSON by name. A static map holds one prototype per action name; it is filled
 * in the static constructor and extended by registerAction. loadFromJson looks up the action
 * field, asks the matching prototype for a fresh instance through createInstance and falls back to
 * NoAction for unknown names. It then loads the JSON into the new instance and records its type.
 * The prototypes are used only to create instances.
 */
using Alignments;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public static class ActionFabric
    {
        private static LookupMap<Str, ActionBase> myActionsMap = new LookupMap<Str, ActionBase>();

        static ActionFabric()
        {
            // Some names share one class, such as bind and unbind or bindFeature and
            // unbindFeature; those classes read the action field themselves to pick their mode.
            myActionsMap.Put(Str.create("trace"), new TraceAction(string.Empty));
            myActionsMap.Put(SystemStrings.str_changeVariables, new ChangeVariablesAction());
            myActionsMap.Put(SystemStrings.str_createParticleEffect, new CreateParticleEffectAction());
            myActionsMap.Put(SystemStrings.str_changeMeshAnimator, new ChangeMeshAnimator());
            myActionsMap.Put(SystemStrings.str_stopMeshAnimator, new StopMeshAnimator());
            myActionsMap.Put(SystemStrings.str_startMeshAnimator, new StopMeshAnimator());
            myActionsMap.Put(SystemStrings.str_pauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.Put(SystemStrings.str_unpauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.Put(SystemStrings.str_changeObjName, new ChangeObjName());
            myActionsMap.Put(Str.create("changeDescription"), new ChangeDescriptionAction());
            myActionsMap.Put(Str.create("bind"), new BindAction());
            myActionsMap.Put(Str.create("unbind"), new BindAction());
            myActionsMap.Put(SystemStrings.str_createObject, new CreateObjectAction());
            myActionsMap.Put(Str.create("changeDisplayParameters"), new ChangeParametersAction());
            myActionsMap.Put(SystemStrings.str_destroy, new DestroyAction());
            myActionsMap.Put(SystemStrings.str_show, new ShowHideAction(true));
            myActionsMap.Put(SystemStrings.str_hide, new ShowHideAction(false));
            myActionsMap.Put(Str.create("unblockSpot"), new UnblockSpotAction());
            myActionsMap.Put(SystemStrings.str_queueForWork, new QueueForWorkAction());
            myActionsMap.Put(Str.create("sendAllCharacters"), new SendAllCharacters());
            myActionsMap.Put(Str.create("sendCharacter"), new SendCharacter());
            myActionsMap.Put(Str.create("forceMoveToDot"), new ForceMoveToDot());

            myActionsMap.Put(Str.create("bindFeature"), new BindFeatureAction());
            myActionsMap.Put(Str.create("unbindFeature"), new BindFeatureAction());
            myActionsMap.Put(Str.create("writeBlackboard"), new WriteBlackboardAction());
            myActionsMap.Put(Str.create("checkBlackboard"), new CheckBlackboardAction());

            myActionsMap.Put(Str.create("checkLabel"), new CheckLabelAction());

            myActionsMap.Put(Str.create("rotateBlackboardObjectToTargetDot"), new RotateBlackboardObjectToTargetDotAction());
            myActionsMap.Put(Str.create("fireTriggerEvent"), new FireTriggerEventAction());
            myActionsMap.Put(Str.create("fireEvent"), new FireEventAction());
            myActionsMap.Put(Str.create("addLabel"), new AddLabelAction());
            myActionsMap.Put(Str.create("removeLabel"), new RemoveLabelAction());

            myActionsMap.Put(Str.create("playSound"), new PlaySoundAction());

            myActionsMap.Put(Str.create("playIdleAnimation"), new PlayIdleAnimationAction());

            myActionsMap.Put(Str.create("delay"), new DelayAction(0));

            myActionsMap.Put(Str.create("random"), new RandomAction());

            myActionsMap.Put(Str.create("addTweenEffect"), new AddTweenEffectAction());
        }

        /// <summary>
        /// Puts a prototype under name; only actions loaded after this call can use it.
        /// </summary>
        public static void registerAction(Str name, ActionBase actionFabric)
        {
            myActionsMap.Put(name, actionFabric);
        }

        public static ActionBase loadFromJson(JsonSerializer json)
        {
            Str actionTypeStr = json.getStr("action");
            
            ActionBase action = myActionsMap.Get(actionTypeStr);

            if (action != null)
            {
                // Each load gets its own instance, so per-action fields such as labels and
                // conditions are not shared between actions.
                action = action.createInstance();
            }
            else
            {
                action = new NoAction();
            }

            // setType runs after loadFromJson, so getType is not yet set while an action loads;
            // subclasses that need the name read the action field from the JSON instead.
            action.loadFromJson(json);
            action.setType(actionTypeStr);

            return action;
        }
    }
}
