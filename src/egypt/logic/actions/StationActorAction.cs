/*
 * Requests workers to be stationed at a production site in two stages. The first call builds a
 * base work request from the site's stationed-production feature, stores it in the entity's
 * blackboard, fires it to the work queue, locks the requested workers and marks the base worker
 * icons. A later call does the same for the upgrade request and extends the icons past the base
 * count. Once both requests are stored, further calls change nothing, and complete is always
 * called whether or not the conditions passed.
 */
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using egypt.logic.features;
using ni.game.gameresources.events;
using ni.utils;
using ni.game.logic.workqueue;
using egypt.ui;
using App.Editor.Events;
using App.Jobs;
using Serialization.Values;
using StationedProductionComponent = egypt.logic.components.StationedProductionComponent;

namespace egypt.logic.actions
{
	public class StationActorAction : ActionBase
	{
		public StationActorAction ()
		{
		}

		public override ActionBase createInstance ()
		{
			return new StationActorAction ();
		}

		public override void loadFromJson (JsonSerializer json)
		{
			base.loadFromJson (json);
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if (checkAllConditions (entity)) {
				// An action event tagged with the entity's mesh animator name is fired before any
				// request is made.
				GameContext.Events.fireEvent<ActionEvent> (new ActionEvent ("stationActorAction:" + EntityUtils.getMeshAnimatorName (entity)));
				FeatureCallbacks bindingComp = entity.GetComponent<FeatureCallbacks> (FeatureCallbacks.TypeIndex);
				WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent> (WorkDataComponent.TypeId);
				
				// The cast assumes the entity's descriptor carries a stationed-production feature.
				var stationFeature = (StationedProductionFeature)bindingComp.descriptor.getFeature (EgyptStrings.str_stationedProduction);

				var stationWorkRequest = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_baseStationWorkRequest);
				// Whether a base request is already in the blackboard decides which stage this
				// call handles.
				if (stationWorkRequest == null) {
					// create base station work request and put it into queue
					stationWorkRequest = new AddEntityToQueueEvent (stationFeature.myBaseActorCostTotalCount, stationFeature.myBaseActorCostRoles,
						stationFeature.myBaseActorCostCounts, stationFeature.myBaseActorCostData, stationFeature, entity);
					blackboardComponent.data.Put(EgyptStrings.str_baseStationWorkRequest, stationWorkRequest);
					GameContext.Events.fireEvent<AddEntityToQueueEvent> (stationWorkRequest);

					// lock workers which were requested (while in queue)
					for (int i = 0; i < stationFeature.myBaseActorCostRoles.Count; i++)
					{
						// Each role's required count is locked, so StationActorFeature's
						// availability check subtracts these workers until they are unlocked.
						UnitWorkQueue.lockWorkers (stationFeature.myBaseActorCostRoles [i],
							stationFeature.myBaseActorCostCounts [stationFeature.myBaseActorCostRoles [i]]);
					}

					// deactivate starting sign
					var StationWorkersIcons = (WorkerIconsTooltip)blackboardComponent.data.Get(EgyptStrings.str_workerIconsTooltip);
					// Icon slots 0 to the base total minus one get the arrow mesh; e.g. a base
					// total of 2 sets icons 0 and 1.
					StationWorkersIcons.setIconsCount (stationFeature.myBaseActorCostTotalCount);
					for (int i = 0; i < stationFeature.myBaseActorCostTotalCount; i++)
					{
						StationWorkersIcons.setIconMesh (i, SystemStrings.str_arrowapply);
					}
				} else {
					stationWorkRequest = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_upgradeStationWorkRequest);
					if (stationWorkRequest == null) {
						// create upgrade station work request and put it into queue
						stationWorkRequest = new AddEntityToQueueEvent (stationFeature.myUpgradeActorCostTotalCount, stationFeature.myUpgradeActorCostRoles,
							stationFeature.myUpgradeActorCostCounts, stationFeature.myUpgradeActorCostData, stationFeature, entity);
						blackboardComponent.data.Put(EgyptStrings.str_upgradeStationWorkRequest, stationWorkRequest);
						GameContext.Events.fireEvent<AddEntityToQueueEvent> (stationWorkRequest);

						// lock workers which were requested (while in queue)
						for (int i = 0; i < stationFeature.myUpgradeActorCostRoles.Count; i++)
						{
							UnitWorkQueue.lockWorkers (stationFeature.myUpgradeActorCostRoles [i],
								stationFeature.myUpgradeActorCostCounts [stationFeature.myUpgradeActorCostRoles [i]]);
						}

						// deactivate starting sign
						var StationWorkersIcons = (WorkerIconsTooltip)blackboardComponent.data.Get(EgyptStrings.str_workerIconsTooltip);
						// The icon count grows to the base plus upgrade totals, and only the new
						// upgrade slots are set; e.g. a base of 2 and an upgrade of 3 give five
						// icons, with slots 2 to 4 updated.
						StationWorkersIcons.setIconsCount (stationFeature.myBaseActorCostTotalCount + stationFeature.myUpgradeActorCostTotalCount);
						for (int i = stationFeature.myBaseActorCostTotalCount;
							i < (stationFeature.myBaseActorCostTotalCount + stationFeature.myUpgradeActorCostTotalCount); i++)
						{
							StationWorkersIcons.setIconMesh (i, SystemStrings.str_arrowapply);
						}
					}
				}
			}
			complete ();
		}
	}
}
