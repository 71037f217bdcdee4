/*
 * Binds an entity to its object descriptor or unbinds it, depending on whether the action was
 * loaded under the bind or the unbind name, and fires an EntityBindActionEvent when it does
 * either. process always calls complete synchronously.
 */
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class BindAction: ActionBase
    {
        private bool myIsBind = true;

        public BindAction(): base()
        {
        }

        public override ActionBase createInstance()
        {
            return new BindAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            // Only the exact name bind selects binding; unbind, any other name or a missing field
            // selects unbinding.
            if (json.getString("action", string.Empty) == "bind")
            {
                myIsBind = true;
            }
            else
            {
                myIsBind = false;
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
                if (myIsBind)
                {
                    GameContext.ObjectDescriptors.bindEntity(entity);
                    GameContext.Events.fireEvent<EntityBindActionEvent>(new EntityBindActionEvent(entity, myIsBind));
                }
                else
                {
                    // Unbinding goes through the descriptor stored on FeatureCallbacks, so an
                    // entity without that component is skipped and no event is fired.
                    FeatureCallbacks bindComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
                    if (bindComponent != null)
                    {
                        bindComponent.descriptor.unbind(entity);
                        GameContext.Events.fireEvent<EntityBindActionEvent>(new EntityBindActionEvent(entity, myIsBind));
                    }
                }
            }

            complete();
        }
    }

    /// <summary>
    /// Event payload holding the affected entity and whether it was bound (true) or unbound
    /// (false).
    /// </summary>
    public class EntityBindActionEvent: AbstractEvent 
	{
		public readonly EntityBase myEntity;
		public readonly bool myIsBind;

		public EntityBindActionEvent(EntityBase entity, bool isBind)
		{
			myEntity = entity;
			myIsBind = isBind;
		}
	}
}
