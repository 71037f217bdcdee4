/*
 * Runs the base feature's actions, passing an empty callback when none is given so the base always
 * receives a completion delegate.
 */
using App.Editor.Events;
using App.Jobs;
using ni.game.logic.features;



namespace egypt.logic.features
{
    public class WorkCompletedFeature : FeatureBase
    {
        public override void doActions(Entity entity, Callback completed = null)
        {
            completed ??= delegate
            {
            };
            base.doActions(entity, completed);
        }
    }
}
