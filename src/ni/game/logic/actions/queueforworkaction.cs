/*
 * Puts an entity into an actor feature's work queue and lets the player cancel that with a right
 * click. process refuses with a CantDoActionsEvent when the feature can't act or an actor role has
 * no passable path. Otherwise it fires the add request and gives the entity a collider and a
 * right-click listener. The listener fires a cancel event and ActionEvents named after the
 * entity's type and name, then clears itself.
 */
namespace ni.game.logic.actions
{
	using App.Editor.Events;
	using App.Jobs;
	using ni.algo.graph;
	using ni.game.based;
	using ni.game.gameresources.events;
	using ni.game.logic.features;
	using ni.game.logic.workqueue;
	using ni.game.spots;
	using ni.utils;
	using ni.utils.str;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 
	/// Action "QueueForWorkAction" for entities that become interactive.
	/// 
	/// 
	/// </summary>
	public class QueueForWorkAction : ActionBase
	{
		public QueueForWorkAction () : base ()
		{
		}

		public override ActionBase createInstance ()
		{
			return new QueueForWorkAction ();
		}

		public override void process (FeatureBase feature, Entity entityToWorkOn, Callback complete)
		{
			base.process (feature, entityToWorkOn, complete);

			if(!EntityUtils.isEntityValid(entityToWorkOn))
			{
				complete();
				return;
			}

			if (checkAllConditions (entityToWorkOn)) {
				// The feature is cast to ActorWorkFeature, so this action expects to run under
				// one.
				AddEntityToQueueEvent workRequest = new AddEntityToQueueEvent (feature: (ActorWorkFeature)feature, entity: entityToWorkOn);
				if (!feature.canDoActions (null) || !isPathFree ((ActorWorkFeature)feature, entityToWorkOn)) 
				{
					GameContext.Events.fireEvent<CantDoActionsEvent> (arg: new CantDoActionsEvent (addEvent: workRequest));
					complete ();
					return;
				}


				GameContext.Events.fireEvent<AddEntityToQueueEvent> (workRequest);
				TransformComponent macData = entityToWorkOn.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
				BaseObject meshAnimator = macData.getBaseObject ();
				meshAnimator.addCollider (null);
				meshAnimator.setRBClickListener (new Callback (() => {

					GameContext.Events.fireEvent<CancelWorkOnItemEvent> (arg: new CancelWorkOnItemEvent (entity: entityToWorkOn, workRequest: workRequest));
					SerializerHolder gridQueueForWorkComponent = entityToWorkOn.GetComponent<SerializerHolder> (SerializerHolder.TypeIndex);
					if (gridQueueForWorkComponent != null) {
						Str gridObjectType = gridQueueForWorkComponent.serializer.getObjectType ();
						if (!Str.isNullOrEmpty (gridObjectType)) {
							// The event name joins a fixed prefix with the type, e.g. type "tree"
							// gives "RbuttonClick:EntityWithType_tree".
							GameContext.Events.fireEvent<ActionEvent>(arg: new ActionEvent("RbuttonClick:EntityWithType_" + gridObjectType));
						}
					}
					EntityNameIndex gridObjectCompnent = entityToWorkOn.GetComponent<EntityNameIndex> (EntityNameIndex.TypeIndex);
					if (gridObjectCompnent != null) {
						Str gridObjectName = gridObjectCompnent.Name;
						if (!Str.isNullOrEmpty (gridObjectName)) {
							GameContext.Events.fireEvent<ActionEvent>(arg: new ActionEvent("RbuttonClick:EntityWithName_" + gridObjectName));
						}
					}
					// Clearing the listener means a queued entity sends its cancel only once.
					meshAnimator.setRBClickListener (null);

				}));
			}

			complete();

		}

		/// <summary>
		/// Every actor role needs a worker and a passable path to the entity; the first role that
		/// lacks either shows the blocked path and the check fails.
		/// </summary>
		public bool isPathFree (ActorWorkFeature feature, Entity entityToWorkOn)
		{
			List<Str> actorRoles = feature.getActorRoles ();
			for (int i = 0; i < actorRoles.Count; i++) {
				WorkerBaseFeature worker = null;

				List<Node<SpotNode>> vList = WorkerBaseFeature.findPathTo (itemToWorkOn: entityToWorkOn, workerBaseFeature: out worker, workerRole: actorRoles [i]);
				if (vList == null || !WorkerBaseFeature.isPathPassable (path: vList)|| worker == null) {
					WorkerBaseFeature.showImpassablePath (path: vList, workerBaseFeature: worker);
					return false;
				}
			}
			return true;
		}
	}
}
