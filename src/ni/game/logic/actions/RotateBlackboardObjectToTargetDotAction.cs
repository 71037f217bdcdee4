/*
 * Turns an entity stored in the owner's work data so it faces a named dot on the owner entity.
 * Every branch of process calls complete before returning, so the action always finishes
 * synchronously.
 */
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Serialization.Values;

namespace ni.game.logic.actions
{
    public class RotateBlackboardObjectToTargetDotAction : ActionBase
    {
        #region Members

        private Str myVar;
        private Str myDot;
        #endregion

        #region Methods

        #region Constructors

        public RotateBlackboardObjectToTargetDotAction() { }

        #endregion

        #region ActionBase impl

        public override ActionBase createInstance()
        {
            return new RotateBlackboardObjectToTargetDotAction();
        }

        /// <summary>
        /// Reads the work-data key of the entity to rotate ("var") and the dot name ("dot"), after
        /// the base class has loaded its own fields.
        /// </summary>
        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);

            myVar = actionJson.getStr("var");
            myDot = actionJson.getStr("dot");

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
                // The rotation is skipped when any of these is missing: the component, an Entity
                // value under myVar, or a dot name.
                WorkDataComponent blackboard = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                if(blackboard != null)
                {
                    Entity characterEntity = blackboard.data.Get(myVar) as Entity;
                    if (characterEntity != null && !Str.isNullOrEmpty(myDot)){
                        // The dot position is resolved on the owner entity, not on the character
                        // being rotated.
                        EntityUtils.rotateEntityToPoint(characterEntity, DotRegistry.GetDotPosition(entity, myDot));
                    }
                }
            }
            complete();
        }

        #endregion
        #endregion
    }
}
