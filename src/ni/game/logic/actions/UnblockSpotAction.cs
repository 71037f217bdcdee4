/*
 * Releases the spot that a spot-blocking entity has recorded in its work data. It removes the
 * entity from that spot's blockers and deletes the record, then completes synchronously on every
 * path.
 */
using App.Editor.Events;
using App.Jobs;
using ni.utils;
using ni.utils.str;
using Serialization.Values;

namespace ni.game.logic.actions
{
    using based;

    public class UnblockSpotAction : ActionBase
    {
        /// <summary>
        /// The work-data key under which the blocked Spot is stored.
        /// </summary>
        private static readonly Str str_BlockedSpot = Str.create(@"BlockedSpot");
        
        #region methods
        
        #region constructors
        
        public UnblockSpotAction() { }
        
        #endregion
        #region ActionBase impl
        
        public override ActionBase createInstance()
        {
            return new UnblockSpotAction();
        }
        
  
        public override void process(logic.features.FeatureBase feature, Entity entity, Callback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }
            if (checkAllConditions(entity))
            {
                FeatureCallbacks bc = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
                // Only entities whose descriptor reports them as spot blockers are processed;
                // others fall through to completion.
                if (bc.descriptor.isSpotBlocker())
                {
                    WorkDataComponent blackboard = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                    // With no recorded spot nothing changes. Removing the key after releasing the
                    // blocker means a second run finds nothing and does nothing.
                    if (blackboard.data.Get(str_BlockedSpot) != null)
                    {
						Spot spot = (Spot)blackboard.data.Get(str_BlockedSpot);
						spot.mySpotData.removeBlocker(entity);
						blackboard.data.Remove(str_BlockedSpot);
					}
                }
            }
            complete();
        }
        
        #endregion
        #endregion
    }
}
