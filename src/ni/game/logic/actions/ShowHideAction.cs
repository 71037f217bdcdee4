/*
 * Shows or hides an entity by setting its base object's active state to a flag fixed at
 * construction. It then fires EntityShowHideEvent with the same flag, and completes synchronously
 * on every path.
 */
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.events;
using ni.game.logic.features;
using ni.utils;

namespace ni.game.logic.actions
{
    public class ShowHideAction : ActionBase
    {
        #region Methods

        #region Constructors

        public ShowHideAction(bool show)
        {
            myShow = show;
        }

        #endregion

        #region ActionBase impl

        public override ActionBase createInstance()
        {
            // The flag comes only from the constructor, so the copy must carry myShow over
            // explicitly.
            return new ShowHideAction(myShow);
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
                TransformComponent tmpRender = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                // An entity without a TransformComponent is not changed, but the event below is
                // still fired.
                if (tmpRender != null)
                {
                    tmpRender.getBaseObject().setActive(myShow);
                }
                // The event fires only when the conditions pass, after the active state has been
                // set.
                GameContext.Events.fireEvent<EntityShowHideEvent>(new EntityShowHideEvent(entity, myShow));
            }
            complete();
        }
        #endregion

        #endregion

        #region Members

        private bool myShow;
        #endregion
    }

    /// <summary>
    /// Payload telling listeners which entity changed visibility and whether it is now shown.
    /// </summary>
    public class EntityShowHideEvent : AbstractEvent
    {
        #region Methods

        #region Constructors

        public EntityShowHideEvent(EntityBase entity, bool isShow)
        {
            myEntity = entity;
            myIsShow = isShow;
        }
        #endregion

        #endregion
        #region Members

        public EntityBase myEntity;
        public bool myIsShow;
        #endregion
    }
}
