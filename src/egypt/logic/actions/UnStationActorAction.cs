/*
 * Undoes stationing at a production site. With freeAll set it releases the upgrade request and
 * then the base request, and hides all worker icons. Otherwise it releases only the latest stage,
 * the upgrade request if present or else the base one, and shrinks the icons to match. Each
 * release shows arrived workers again, unlocks the counts the request required and fires a cancel
 * event. The request is then removed from the blackboard so that StationActorAction can create it
 * again. Complete is always called.
 */
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.utils.str;
using ni.serialization;
using egypt.logic.features;
using ni.utils;
using ni.game.logic.workqueue;
using System.Collections.Generic;
using egypt.ui;
using App.Editor.Events;
using App.Jobs;
using Serialization.Values;
using StationedProductionComponent = egypt.logic.components.StationedProductionComponent;

namespace egypt.logic.actions
{
	public class UnStationActorAction : ActionBase
	{
		/// <summary>
		/// Read from the JSON key freeAll; when true, both stages are released in one call.
		/// </summary>
		private bool myFreeAll;

		public UnStationActorAction ()
		{
		}

		public override ActionBase createInstance ()
		{
			return new UnStationActorAction ();
		}

		public override void loadFromJson (JsonSerializer json)
		{
			base.loadFromJson (json);
			myFreeAll = json.getBool ("freeAll");
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if (checkAllConditions (entity)) {
				WorkDataComponent blackboardComponent = entity.GetComponent<WorkDataComponent> (WorkDataComponent.TypeId);
				var bindingComp = entity.GetComponent<FeatureCallbacks> (FeatureCallbacks.TypeIndex);

				var stationFeature = (StationedProductionFeature)bindingComp.descriptor.getFeature (EgyptStrings.str_stationedProduction);
				// Workers already at the site, shared through the blackboard and shrunk as workers
				// are released.
				var arrivedActors = (List<Entity>)blackboardComponent.data.Get(EgyptStrings.str_arrivedActorsList);
				var stationWorkersIcons = (WorkerIconsTooltip)blackboardComponent.data.Get(EgyptStrings.str_workerIconsTooltip);

				if (myFreeAll) {
					// free upgrade and base station actors
					var stationWorkRequest = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_upgradeStationWorkRequest);
					if (stationWorkRequest != null) {
						unStationActorsFromRequest (stationWorkRequest, arrivedActors, entity);
						blackboardComponent.data.Remove(EgyptStrings.str_upgradeStationWorkRequest);
					}
					stationWorkRequest = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_baseStationWorkRequest);
					if (stationWorkRequest != null) {
						unStationActorsFromRequest (stationWorkRequest, arrivedActors, entity);
						blackboardComponent.data.Remove(EgyptStrings.str_baseStationWorkRequest);
					}
					
					// disactivate actors counter
					stationWorkersIcons.setIconsCount (0);
					
				} else {
					// free upgrade station actors
					var stationWorkRequest = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_upgradeStationWorkRequest);
					if (stationWorkRequest != null) {
						unStationActorsFromRequest (stationWorkRequest, arrivedActors, entity);
						blackboardComponent.data.Remove(EgyptStrings.str_upgradeStationWorkRequest);
						
						// disactivate actors counter
						stationWorkersIcons.setIconsCount (stationFeature.myBaseActorCostTotalCount);
					} else {
						// free base station actors
						stationWorkRequest = (AddEntityToQueueEvent)blackboardComponent.data.Get(EgyptStrings.str_baseStationWorkRequest);
						if (stationWorkRequest != null) {
							unStationActorsFromRequest (stationWorkRequest, arrivedActors, entity);
							blackboardComponent.data.Remove(EgyptStrings.str_baseStationWorkRequest);
							
							// disactivate actors counter
							stationWorkersIcons.setIconsCount (0);
						}
					}
				}
			}
			complete ();
		}

		/// <summary>
		/// Releases a request in a fixed order: each arrived worker is removed from the arrived
		/// list, gets one removal event and is shown again; then the per-role locks are undone;
		/// finally a cancel event is sent for the site.
		/// </summary>
		private static void unStationActorsFromRequest (AddEntityToQueueEvent stationWorkRequest, List<Entity> arrivedActors, Entity targetEntity)
		{
			// free arrived actors of the request
			List<ni.utils.str.Str> actorRoles = stationWorkRequest.getActorRoles ();
			for (int i = 0; i < actorRoles.Count; i++)
			{
				List<Entity> workersList = stationWorkRequest.getWorkers (actorRoles [i]);
				if (workersList != null)
				{
					for (int j = 0; j < workersList.Count; j++)
					{
						Entity worker = workersList [j];
						// Workers of the request that have not arrived yet are not in the list, so
						// they get no removal event and are not reactivated.
						if (arrivedActors.Contains (worker))
						{
							arrivedActors.Remove (worker);
							GameContext.Events.fireEvent<egypt.logic.features.RemoveActorStationedProductionEvent>(new egypt.logic.features.RemoveActorStationedProductionEvent(targetEntity));

							TransformComponent transform = worker.GetComponent<TransformComponent> (TransformComponent.TypeIndex);
							transform.getBaseObject ().setActive (true);
						}
					}
				}
			}

			// unlock workers which were requested (while in queue)
			for (int i = 0; i < actorRoles.Count; i++)
			{
				// Unlocks the request's required count for each role, however many workers
				// actually arrived.
				UnitWorkQueue.unlockWorkers (actorRoles [i], stationWorkRequest.getRequiredWorkersCount (actorRoles [i]));
			}

			// unstation worker from site
			GameContext.Events.fireEvent<CancelWorkOnItemEvent> (new CancelWorkOnItemEvent (targetEntity, stationWorkRequest));
		}
	}
}
