/*
 * Sets an entity's description text when its conditions pass, by writing the configured string
 * into its WorkDataComponent blackboard under the descriptionText key. process always calls
 * complete synchronously.
 */
using App.Editor.Events;
using App.Jobs;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Serialization.Values;

namespace ni.game.logic.actions
{
    public class ChangeDescriptionAction : ActionBase
    {
        private Str myDescription;

        public ChangeDescriptionAction() : base()
        {
        }

        public override ActionBase createInstance()
        {
            return new ChangeDescriptionAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            // Read once at load time, so every entity this action processes receives the same
            // description.
            myDescription = json.getStr("description");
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
                WorkDataComponent workData = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);

                workData.data.Put(SystemStrings.str_descriptionText, myDescription);
            }

            complete();
        }
    }
}
