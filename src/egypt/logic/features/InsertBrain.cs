/*
 * Gives an entity a starting behaviour tree named in JSON; with no name set, it only completes.
 */
using ni;
using App.Editor.Events;
using App.Jobs;
using ni.utils.str;
using ni.serialization;
using ni.game.logic.actions;
using ni.game.logic.features;

namespace egypt.logic.features
{
    /// <summary>
    /// Inserts brain.
    /// </summary>
    public class InsertBrain : ActionBase
    {
        /// <summary>
        /// Load data.
        /// </summary>
		public override void loadFromJson(JsonSerializer json)
        {
			base.loadFromJson(json);

            myStartBrainTask = json.getStr("startBrainTask");
		}

		/// <summary>
		/// Clone instance.
		/// </summary>
        public override ActionBase createInstance()
		{
            return new InsertBrain();
		}

		public override void process(FeatureBase feature, Entity entity, Callback complete)
		{
            base.process( feature, entity, complete);

            // A null or empty startBrainTask skips the brain change; complete is called either
            // way.
            if (!Str.isNullOrEmpty(myStartBrainTask))
            {
                ni.game.units.UnitsManager.setTaskToBrain(entity, ni.ai.b3.AIEngine.getBTree(myStartBrainTask));
            }

			complete();
		}

		//!Members
		Str myStartBrainTask;
    }
}
