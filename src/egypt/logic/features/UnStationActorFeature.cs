/*
 * Allows actions only for a non-null entity whose WorkDataComponent holds a base station work
 * request, and only when the base feature's own check also passes.
 */
using App.Cheats;
using ni;
using ni.game;
using ni.game.logic;
using ni.game.logic.features;
using Serialization.Values;



namespace egypt.logic.features
{
    public class UnStationActorFeature : FeatureBase
    {
        public override bool canDoActions(EntityBase entity = null)
        {
            
            // Without an entity there is no blackboard to check, so the answer is false.
            if(entity == null)
            {
                return false;
            }
            
            if (base.canDoActions())
            {
                var blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
                if (blackboardComponent != null)
                {
                    if (blackboardComponent.data.ContainsKey(EgyptStrings.str_baseStationWorkRequest))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

    }
}
