/*
 * Decides whether a site may take its next stationing step, using the blackboard keys under which
 * the stationing actions store their requests. If an upgrade request is already stored it refuses;
 * if only a base request is stored it checks the upgrade cost; if neither is stored it checks the
 * base cost.
 */
using egypt.logic.features;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;

using egypt.logic.components;
using App.Cheats;
using App.Editor.Events;
using Serialization.Values;

namespace egypt.logic.features
{
	public class StationActorFeature : FeatureBase
	{
		/// <summary>
		/// Defaults to 1, but loadFromJson overwrites it with 0 when maxActorCount is absent.
		/// </summary>
		public int myMaxActorCount = 1;

		public StationActorFeature ()
		{
		}

		public override void loadFromJson (JsonSerializer json)
		{
			base.loadFromJson (json);
			myMaxActorCount = json.getInt ("maxActorCount", 0);
		}

		/// <summary>
		/// Null entities, and entities without a blackboard component, cannot act.
		/// </summary>
		public override bool canDoActions (EntityBase entity = null)
		{
			if (entity == null) {
				return false;
			}

		    WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
			if (blackboardComponent != null) {
				if (blackboardComponent.data.ContainsKey(EgyptStrings.str_upgradeStationWorkRequest)) {
					return false;
				}
				if (blackboardComponent.data.ContainsKey(EgyptStrings.str_baseStationWorkRequest)) {
					return isEnoughWorkersToStation (entity, true);
				}
				return isEnoughWorkersToStation (entity);
			}
			return false;
		}

		/// <summary>
		/// A role fails when its required count exceeds the total minus the locked workers; e.g.
		/// needing 3 with 5 total and 3 locked gives 3 &gt; 2, so false. An empty cost list returns
		/// true.
		/// </summary>
		public bool isEnoughWorkersToStation (EntityBase entity, bool isUpgrade = false)
		{
			FeatureCallbacks bindingComp = entity.GetComponent<FeatureCallbacks> (FeatureCallbacks.TypeIndex);
			StationedProductionFeature feat = (StationedProductionFeature)bindingComp.descriptor.getFeature (EgyptStrings.str_stationedProduction);
			if (isUpgrade) {
				for (int i = 0; i < feat.myUpgradeActorCostRoles.Count; i++) {
					if (feat.myUpgradeActorCostCounts [feat.myUpgradeActorCostRoles [i]]
						> (UnitWorkQueue.getTotalWorkersCount (feat.myUpgradeActorCostRoles [i])
							- UnitWorkQueue.getWorkersLockedCount (feat.myUpgradeActorCostRoles [i]))) {
						return false;
					}
				}
			} else {
				for (int i = 0; i < feat.myBaseActorCostRoles.Count; i++) {
					if (feat.myBaseActorCostCounts [feat.myBaseActorCostRoles [i]]
						> (UnitWorkQueue.getTotalWorkersCount (feat.myBaseActorCostRoles [i])
							- UnitWorkQueue.getWorkersLockedCount (feat.myBaseActorCostRoles [i]))) {
						return false;
					}
				}
			}
			return true;
		}
	}
}
