/*
 * Plays or stops an entity's mesh animation through its StopHandlerComponent. One class serves
 * both action names: the JSON "action" value picks the mode. Play completes at once. Stop can
 * first set the out-sequence length of the current sequence, optionally scaled by a job speed
 * coefficient, and completes only when the stop callback fires. If the conditions fail, it
 * completes without touching the animation.
 */
using App.Editor.Events;
using App.Jobs;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class StopMeshAnimator : ActionBase
    {
        #region Methods

        #region Constructors

        public StopMeshAnimator() { }

        #endregion

        #region ActionBase impl

        public override ActionBase createInstance()
        {
            return new StopMeshAnimator();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myOutLength = actionJson.getInt("outLength", 0);
            // Only the exact stop action name selects stopping; any other value, including a
            // missing key, selects play.
            if (actionJson.getStr("action") == SystemStrings.str_stopMeshAnimator)
            {
                myIsPlay = false;
            } else
            {
                myIsPlay = true;
            }
            // Defaults to the none string, meaning the out length is used unscaled.
            mySpeedCoeff = actionJson.getStr("speedCoeff", SystemStrings.str_none);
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
                StopHandlerComponent meshAnimationComponent = entity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                if(myIsPlay)
                {
                    // The play path calls Play and completes at once, while the stop path
                    // waits for the animator's callback.
                    meshAnimationComponent.Play();
                    complete();
                } else
                {
                    // An outLength of 0 leaves the sequence's out length untouched before
                    // stopping.
                    if (myOutLength != 0)
                    {
                        MeshAnimationState animationComponent = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                        MeshAnimator meshAnimator = animationComponent.meshAnimator;
                        if (mySpeedCoeff == SystemStrings.str_none)
                        {
                            meshAnimator.setOutSequenceLength(animationComponent.meshAnimator.getCurrentSequenceName(),
                                myOutLength);
                        }
                        else if (mySpeedCoeff == SystemStrings.str_worker)
                        {
                            // The scaled length is truncated by the int cast: outLength 10 with a
                            // coefficient of 0.75 gives 7.5, stored as 7. A speedCoeff that
                            // matches none of the three strings sets no length, but the stop still
                            // happens.
                            meshAnimator.setOutSequenceLength(animationComponent.meshAnimator.getCurrentSequenceName(),
                                (int)(myOutLength * EELevelObject.myWorkerJobSpeedCoeff));
                        }
                        else if (mySpeedCoeff == SystemStrings.str_character)
                        {
                            meshAnimator.setOutSequenceLength(animationComponent.meshAnimator.getCurrentSequenceName(),
                                (int)(myOutLength * EELevelObject.myCharacterJobSpeedCoeff));
                        }
                    }
                    // Completion waits on the stop callback, so this action stays pending until
                    // the animator reports that it has stopped.
                    meshAnimationComponent.StopWithCallback(new Callback(() =>
                    {
                        complete();
                    }));
                }
            } else
            {
                complete();
            }
        }
        #endregion

        #endregion

        #region Members

        private int myOutLength;
        private bool myIsPlay;
        private Str mySpeedCoeff;

        #endregion
    }
}
