/*
 * Adds a label to an entity whose conditions pass and announces the change with an
 * AddLabelActionEvent. process finishes synchronously and calls complete whether or not anything
 * was labelled.
 */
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
    public class AddLabelAction: ActionBase
    {
        private Str myLabel;

        public AddLabelAction(): base()
        {
        }

        public override ActionBase createInstance()
        {
            // The copied label is replaced when the factory calls loadFromJson on the new
            // instance.
            return new AddLabelAction()
                {
                    myLabel = myLabel,
                };
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);

            myLabel = actionJson.getStr("label");
        }

        public override void process(FeatureBase feature, Entity obj, Callback complete)
        {
            base.process(feature, obj, complete);
            if (!EntityUtils.isEntityValid(obj))
            {
                complete();
                return;
            }

            if (checkAllConditions(obj))
            {
                EntityTagger labels = obj.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
                // Entities without an EntityTagger are left unchanged, and no event is fired for
                // them.
                if (labels != null)
                {
                    labels.AddTag(obj, myLabel);
                    GameContext.Events.fireEvent<AddLabelActionEvent>(new AddLabelActionEvent(myLabel, obj));
                }
            }

            complete();
        }
    }

    public class AddLabelActionEvent : AbstractEvent
    {
        public Entity entity;
        public Str label;

        public AddLabelActionEvent(Str label, Entity entity)
        {
            this.label = label;
            this.entity = entity;
        }
    }
}
