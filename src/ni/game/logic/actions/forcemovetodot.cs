/*
 * Tweens an entity toward a dot on the entity it is working on. process follows the
 * WorkComponent's work request to that target, reads the target dot's position, and starts a move
 * tween from the entity's current position, registered under forceMoveTween. A missing component,
 * work request or tween skips the move, and complete is called straight away without waiting for
 * the tween.
 */
namespace ni.game.logic.actions
{
	using System;
	using App.Editor.Events;
	using App.Jobs;
	using Effects;
	using ni.game.logic.features;
	using ni.game.logic.workqueue;
	using ni.utils;
	using ni.utils.str;
	using UnityEngine;
	/// <summary>
	/// 
	/// Action "MoveToDot"
	/// 
	/// Move entity to specific dot.
	/// 
	/// 
	/// </summary>
	public class ForceMoveToDot : ActionBase
	{
		Str myTargetDot;
		float myTravelTime;

		public ForceMoveToDot () : base()
		{

		}

		public override ActionBase createInstance ()
		{
			return new ForceMoveToDot ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			myTargetDot = actionJson.getStr ("targetDot");
			// travelTime is read in milliseconds and stored in seconds, e.g. the default 300
			// becomes 0.3.
			myTravelTime = actionJson.getInt ("travelTime", 300) / 1000.0f;
		}

		static readonly Str str_forceMoveTween = Str.create ("forceMoveTween");

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if(!EntityUtils.isEntityValid(entity))
			{
				complete();
				return;
			}

			if(checkAllConditions (entity))
			{
				WorkComponent workerBaseDataComponent = entity.GetComponent<WorkComponent> (WorkComponent.TypeIndex);
				if (workerBaseDataComponent != null) {
					AddEntityToQueueEvent workRequest = workerBaseDataComponent.workRequest;
					if (workRequest != null) {
						Entity entityToWorkOn = workRequest.myEntity;

						Vector3 entityPosition = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getPosition();
						// The dot belongs to the work target, not to the entity being moved.
						Vector3 currentPosition = DotRegistry.GetDotPosition (entityToWorkOn, myTargetDot);

						var tween = EffectFactory.MoveDataEffect (entity, entityPosition, currentPosition, true, myTravelTime, null);

						if (tween != null) {
							tween.Reset ();
							TweenManager.Add (tween);
							entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex).addTween(str_forceMoveTween, tween);
						}
					}
				}
			}

			complete();
		}

	}
}
