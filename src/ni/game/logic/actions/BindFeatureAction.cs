/*
 * Binds or unbinds one named feature of an entity's descriptor, choosing the mode from the action
 * name it was loaded under. process always calls complete synchronously.
 */
using App.Editor.Events;
using App.Jobs;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class BindFeatureAction : ActionBase
    {
        private bool myIsBind = true;
        private Str myFeatureName;

        public BindFeatureAction() : base()
        {
        }

        public override ActionBase createInstance()
        {
            return new BindFeatureAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);

            // Only the exact name bindFeature selects binding; unbindFeature or any other name
            // selects unbinding.
            if (actionJson.getString("action", string.Empty) == "bindFeature")
            {
                myIsBind = true;
            }
            else
            {
                myIsBind = false;
            }

            myFeatureName = actionJson.getStr("featureName");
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
                FeatureCallbacks bindComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
                // A missing FeatureCallbacks component or an unknown feature name leaves the
                // entity unchanged.
                if (bindComponent != null)
                {
                    FeatureBase featureBase = bindComponent.descriptor.getFeature(myFeatureName);
                    if (featureBase != null)
                    {
                        // Unbinding always runs first, and in bind mode the feature is then bound
                        // again, so bind also works as a rebind.
                        featureBase.unbind(entity);
                        if (myIsBind)
                        {
                            featureBase.bind(entity);
                        }
                    }
                }
            }

            complete();
        }
    }
}
