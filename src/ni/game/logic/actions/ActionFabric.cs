using Alignments;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.actions
{
    /// <summary>
    /// Maps action names from JSON to prototype instances; loading clones the prototype so that
    /// each action keeps its own state.
    /// </summary>
    public static class ActionFabric
    {
        private static LookupMap<Str, ActionBase> myActionsMap = new LookupMap<Str, ActionBase>();

        static ActionFabric()
        {
            myActionsMap.put(Str.create("trace"), new TraceAction(string.Empty));
            myActionsMap.put(SystemStrings.str_changeVariables, new ChangeVariablesAction());
            myActionsMap.put(SystemStrings.str_createParticleEffect, new CreateParticleEffectAction());
            myActionsMap.put(SystemStrings.str_changeMeshAnimator, new ChangeMeshAnimator());
            myActionsMap.put(SystemStrings.str_stopMeshAnimator, new StopMeshAnimator());
            // startMeshAnimator maps to the same class as stop. The JSON is parsed into that same
            // class, which has to tell the two apart.
            myActionsMap.put(SystemStrings.str_startMeshAnimator, new StopMeshAnimator());
            myActionsMap.put(SystemStrings.str_pauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.put(SystemStrings.str_unpauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.put(SystemStrings.str_changeObjName, new ChangeObjName());
            myActionsMap.put(Str.create("changeDescription"), new ChangeDescriptionAction());
            myActionsMap.put(Str.create("bind"), new BindAction());
            // Bind and unbind share a class that reads the "action" field to pick its mode; the
            // same holds for bindFeature/unbindFeature.
            myActionsMap.put(Str.create("unbind"), new BindAction());
            myActionsMap.put(SystemStrings.str_createObject, new CreateObjectAction());
            myActionsMap.put(Str.create("changeDisplayParameters"), new ChangeParametersAction());
            myActionsMap.put(SystemStrings.str_destroy, new DestroyAction());
            myActionsMap.put(SystemStrings.str_show, new ShowHideAction(true));
            myActionsMap.put(SystemStrings.str_hide, new ShowHideAction(false));
            myActionsMap.put(Str.create("unblockSpot"), new UnblockSpotAction());
            myActionsMap.put(SystemStrings.str_queueForWork, new QueueForWorkAction());
            myActionsMap.put(Str.create("sendAllCharacters"), new SendAllCharacters());
            myActionsMap.put(Str.create("sendCharacter"), new SendCharacter());
            myActionsMap.put(Str.create("forceMoveToDot"), new ForceMoveToDot());

            myActionsMap.put(Str.create("bindFeature"), new BindFeatureAction());
            myActionsMap.put(Str.create("unbindFeature"), new BindFeatureAction());
            myActionsMap.put(Str.create("writeBlackboard"), new WriteBlackboardAction());
            myActionsMap.put(Str.create("checkBlackboard"), new CheckBlackboardAction());

            myActionsMap.put(Str.create("checkLabel"), new CheckLabelAction());

            myActionsMap.put(Str.create("rotateBlackboardObjectToTargetDot"), new RotateBlackboardObjectToTargetDotAction());
            myActionsMap.put(Str.create("fireTriggerEvent"), new FireTriggerEventAction());
            myActionsMap.put(Str.create("fireEvent"), new FireEventAction());
            myActionsMap.put(Str.create("addLabel"), new AddLabelAction());
            myActionsMap.put(Str.create("removeLabel"), new RemoveLabelAction());

            myActionsMap.put(Str.create("playSound"), new PlaySoundAction());

            myActionsMap.put(Str.create("playIdleAnimation"), new PlayIdleAnimationAction());

            myActionsMap.put(Str.create("delay"), new DelayAction(0));

            myActionsMap.put(Str.create("random"), new RandomAction());

            myActionsMap.put(Str.create("addTweenEffect"), new AddTweenEffectAction());
        }

        /// <summary>
        /// Registering an existing name replaces its prototype.
        /// </summary>
        public static void registerAction(Str name, ActionBase actionFabric)
        {
            myActionsMap.put(name, actionFabric);
        }

        public static ActionBase loadFromJson(JsonSerializer json)
        {
            Str actionTypeStr = json.getStr("action");
            
            ActionBase action = myActionsMap.get(actionTypeStr);

            if (action != null)
            {
                action = action.createInstance();
            }
            else
            {
                // Unknown action names become NoAction instead of failing the load.
                action = new NoAction();
            }

            // The type is set after loadFromJson, so it is not yet available while loading.
            action.loadFromJson(json);
            action.setType(actionTypeStr);

            return action;
        }
    }
}
