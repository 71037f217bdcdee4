/*
 * Action that does nothing beyond the base-class steps. It loads only the base fields, and process
 * calls complete right after the base processing.
 */
using App.Editor.Events;
using App.Jobs;
using ni.game.logic.features;
using ni.serialization;

namespace ni.game.logic.actions
{
    public class TraceAction : ActionBase
    {
        #region Methods

        #region Constructors

        public TraceAction(string message = "") { }

        #endregion

        #region ActionBase impl

        /// <summary>
        /// The copy is created with an empty message; no per-instance state is carried over.
        /// </summary>
        public override ActionBase createInstance()
        {
            return new TraceAction(string.Empty);
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
        }

        public override void process(FeatureBase feature, Entity entity, Callback complete)
        {
            base.process(feature, entity, complete);
            complete();
        }

        #endregion

        #endregion

        #region Members

        #endregion
    }
}
