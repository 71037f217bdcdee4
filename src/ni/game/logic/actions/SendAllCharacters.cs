/*
 * Sends every entity that has a configured role to follow the first entity that has a target role.
 * For each character it replaces the behaviour-tree blackboard with a fresh one rooted at the idle
 * tree, sets a movement animation and, optionally, installs a speed getter. Characters are skipped
 * when myObjName is set and their name label differs from it. The action completes synchronously
 * on every path, including when either role yields no entities.
 */
using System.Collections.Generic;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.ai.b3;
using ni.game.logic.features;
using ni.game.units;
using ni.serialization;
using ni.utils.str;
using Serialization.Values;

namespace ni.game.logic.actions
{
    public class SendAllCharacters : ActionBase
    {
        #region Methods

        #region Constructors

        public SendAllCharacters() { }

        #endregion

        #region ActionBase impl

        public override ActionBase createInstance()
        {
            return new SendAllCharacters();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myCharacterRole = actionJson.getStr("characterRole");
            myCharacterSequence = actionJson.getStr("characterSequence");
            myTargetRole = actionJson.getStr("targetRole");
            // The bool returned for "speed" decides whether process overrides each character's
            // speed provider; mySpeed receives the value through the out parameter.
            isSpeedChanged = actionJson._getFloat("speed", out mySpeed);
        }

        public override void process(FeatureBase feature, Entity entity, Callback complete)
        {
            base.process(feature, entity, complete);

            if (checkAllConditions(entity))
            {
                // With no target there is nothing to follow, so the action finishes without
                // touching any character.
                List<Entity> targetEntities = GameContext.ObjectDescriptors.getEntitiesWithRole(myTargetRole);
                if (targetEntities == null || targetEntities.Count == 0)
                {
                    complete();
                    return;
                }
                // Only the first entity with the target role is used, even when several share that
                // role.
                EntityBase targetEntity = targetEntities[0];
                List<Entity> characterEntities = GameContext.ObjectDescriptors.getEntitiesWithRole(myCharacterRole);
                if (characterEntities == null || characterEntities.Count == 0)
                {
                    complete();
                    return;
                }
                for (int i = 0; i < characterEntities.Count; i++)
                {
                    Entity characterEntity = characterEntities[i];
                    EntityNameIndex labelComponent = characterEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                    // An empty myObjName turns the filter off and sends every character with the
                    // role.
                    if (!Str.isNullOrEmpty(myObjName) && labelComponent.Name != myObjName)
                    {
                        continue;
                    }
                    UnitsManager.sendCharacterToFollowTarget(characterEntity, targetEntity, null);
                    BlackboardComponent bT_BlackboardComponent = characterEntity.GetComponent<BlackboardComponent>(BlackboardComponent.TypeId);
                    // A new Blackboard drops any previous behaviour-tree state before the root
                    // task is set to the idle tree.
                    bT_BlackboardComponent.blackboard = new Blackboard(characterEntity, null);
                    bT_BlackboardComponent.blackboard.setRootTask(AIEngine.getBTree(SystemStrings.str_idle));
                    MeshAnimationState animationComponent = characterEntity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                    // Without a configured sequence the characters play the default run animation.
                    if (Str.isNullOrEmpty(myCharacterSequence))
                    {
                        animationComponent.meshAnimator.setSequence(SystemStrings.str_run0);
                    }
                    else
                    {
                        animationComponent.meshAnimator.setSequence(myCharacterSequence);
                    }
                    if (isSpeedChanged)
                    {
                        // Each character being sent gets its own speed provider.
                        PositionProvider speedScaleComponent = characterEntity.GetComponent<PositionProvider>(PositionProvider.TypeIndex);
                        // The getter is evaluated lazily: speed drops to 0 while the character's
                        // blackboard holds either the disable-moving or the accepted-for-work
                        // flag, and mySpeed otherwise.
                        speedScaleComponent.provider = new FloatGetter(() =>
                        {
                            // characterEntity is declared inside the loop, so each closure reads
                            // its own character's work data. A character without a
                            // WorkDataComponent always gets mySpeed.
                            WorkDataComponent blackboardComponent = characterEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                            if (blackboardComponent != null)
                            {
                                if (blackboardComponent.data.Get(SystemStrings.str_disableMoving) != null ||
                                    blackboardComponent.data.Get(SystemStrings.str_acceptedForWork) != null)
                                {
                                    return 0;
                                }
                            }
                            // mySpeed is read each time the getter runs, not when it was
                            // installed.
                            return mySpeed;
                        });
                    }
                }
            }
            complete();
        }

        #endregion
        #endregion

        #region Members

        private Str myCharacterRole;
        private Str myCharacterSequence;
        private Str myTargetRole;
        /// <summary>
        /// Set from the "speed" key's presence during loading; when false, existing speed providers
        /// are left unchanged.
        /// </summary>
        private bool isSpeedChanged;
        private float mySpeed;
        #endregion
    }
}
