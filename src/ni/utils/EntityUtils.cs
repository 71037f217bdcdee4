using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Effects;
using Modifiers;
using ni.ai.steering;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.utils
{
	/// <summary>
	/// Shortcuts over an entity's components: its descriptor and features, its blackboard
	/// (WorkDataComponent), its tweens, facing, and destroying it.
	/// </summary>
	public static class EntityUtils
	{
		private static readonly Str str_markedAsDestroyed = Str.create("markedAsDestroyed");

		/// <summary>
		/// Alive and not marked as destroyed (playing its last animation).
		/// </summary>
		public static bool isEntityValid(EntityBase entity)
		{
			return entity != null && entity.isAlive() && !isMarkedAsDestroyed(entity);
		}

		public static bool isMarkedAsDestroyed(EntityBase entity)
		{
			return !entity.isAlive() || getObjectFromBlackboard(entity, str_markedAsDestroyed) != null;
		}

		/// <summary>
		/// Takes the entity out of the game: fires EntityDestroyedEvent, then destroys its object
		/// when the entity is that object's own one (which releases the entity), or else runs its
		/// policy chain and releases it. A dead entity is left alone.
		/// </summary>
		public static void destroyEntity(EntityBase entity)
		{
			if (entity == null || !entity.isAlive())
			{
				return;
			}
			GameContext.Events.fireEvent(new EntityDestroyedEvent(entity.getEntity()));
			TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			BaseObject view = transform != null ? transform.getBaseObject() : null;
			if (view != null && view.getEntity() == entity)
			{
				view.destroy();
				return;
			}
			ToggleableEffect policies = entity.GetComponent<ToggleableEffect>(ToggleableEffect.TypeIndex);
			if (policies != null)
			{
				policies.apply(entity.getEntity());
			}
			GameContext.ParticlePool.Release(entity);
		}

		/// <summary>
		/// Destroys the entity; with an animation its object has, the entity is first marked as
		/// destroyed and goes once that animation has played.
		/// </summary>
		public static void destroyGameplayEntity(EntityBase entity, string animation)
		{
			if (!isEntityValid(entity))
			{
				return;
			}
			MeshAnimationState state = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			if (!string.IsNullOrEmpty(animation) && state != null && state.meshAnimator != null
				&& state.meshAnimator.getSequenceIndex(Str.create(animation)) >= 0)
			{
				setBlackboardValue(entity, str_markedAsDestroyed, true);
				state.meshAnimator.setSequence(Str.create(animation), true);
				state.meshAnimator.setEndAnimationHook(() => destroyEntity(entity));
				return;
			}
			destroyEntity(entity);
		}

		public static GameObjectDescriptor getGameObjectDescriptor(EntityBase entity)
		{
			FeatureCallbacks callbacks = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			return callbacks != null ? callbacks.descriptor : null;
		}

		private static FeatureBase getFeature(EntityBase entity, Str name)
		{
			GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
			return descriptor != null ? descriptor.getFeature(name) : null;
		}

		public static ActorWorkFeature getActorWorkFeature(EntityBase entity)
		{
			return getFeature(entity, SystemStrings.str_actorWork) as ActorWorkFeature;
		}

		public static FeaturesMenuFeature getFeaturesMenuFeature(EntityBase entity)
		{
			return getFeature(entity, SystemStrings.str_featuresMenu) as FeaturesMenuFeature;
		}

		/// <summary>
		/// The timer of the entity's feature with that name, while one runs.
		/// </summary>
		public static TimerTween getTimerTween(EntityBase entity, Str featureName)
		{
			FeatureBase feature = getFeature(entity, featureName);
			WorkDataComponent blackboard = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
			if (feature == null || blackboard == null)
			{
				return null;
			}
			return FeatureBase.getTimerTweenForFeature(blackboard, feature.id);
		}

		public static Str getRole(EntityBase entity)
		{
			GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
			return descriptor != null ? descriptor.getRole() : null;
		}

		public static Str getRoleType(EntityBase entity)
		{
			GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
			return descriptor != null ? descriptor.getRoleType() : null;
		}

		public static Str getRoleIconName(EntityBase entity)
		{
			GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
			return descriptor != null ? descriptor.getIconName() : null;
		}

		public static string getRoleDescription(EntityBase entity)
		{
			GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
			return descriptor != null ? descriptor.getDescription() : string.Empty;
		}

		/// <summary>
		/// The object's own localized name ("name.locale" of its level data) when it has one,
		/// else its descriptor's.
		/// </summary>
		public static string getLocalizedName(EntityBase entity)
		{
			EntityNameIndex names = entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
			if (names != null && !Str.isNullOrEmpty(names.TargetName))
			{
				return names.TargetName.String;
			}
			GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
			return descriptor != null ? descriptor.getLocalizedName() : string.Empty;
		}

		/// <summary>
		/// The name of the animator the entity shows.
		/// </summary>
		public static Str getMeshAnimatorName(EntityBase entity)
		{
			MeshAnimationState state = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			if (state != null && state.meshAnimator != null)
			{
				return state.meshAnimator.getName();
			}
			EntityNameIndex names = entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
			return names != null ? names.DefaultName : null;
		}

		public static bool isClickActionsDisabled(EntityBase entity)
		{
			return getObjectFromBlackboard(entity, SystemStrings.str_clickActionsDisabled) != null;
		}

		public static bool isUnderConstruction(EntityBase entity)
		{
			return getObjectFromBlackboard(entity, SystemStrings.str_EntityUnderConstruction) != null;
		}

		public static void setUnderConstruction(EntityBase entity, bool underConstruction)
		{
			setBlackboardValue(entity, SystemStrings.str_EntityUnderConstruction, underConstruction ? true : null);
		}

		/// <summary>
		/// The blackboard value, or null when the entity has none under that key or no blackboard.
		/// </summary>
		public static object getObjectFromBlackboard(EntityBase entity, Str key)
		{
			WorkDataComponent blackboard = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
			return blackboard != null ? blackboard.data.Get(key) : null;
		}

		/// <summary>
		/// Stores the value on the entity's blackboard; null removes the key.
		/// </summary>
		public static void setBlackboardValue(EntityBase entity, Str key, object value)
		{
			WorkDataComponent blackboard = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
			if (blackboard == null)
			{
				return;
			}
			if (value == null)
			{
				blackboard.data.Remove(key);
			}
			else
			{
				blackboard.data.Put(key, value);
			}
		}

		/// <summary>
		/// Keeps the tween on the entity under key (see TweenComponent.addTween).
		/// </summary>
		public static void addTweenToTweenComponent(EntityBase entity, Str key, Tween tween, bool destroyPrevious = true)
		{
			TweenComponent tweens = entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex);
			if (tweens != null)
			{
				tweens.addTween(key, tween, destroyPrevious);
			}
		}

		public static Tween getTweenFromTweenComponent(EntityBase entity, Str key)
		{
			TweenComponent tweens = entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex);
			return tweens != null ? tweens.getTween(key) : null;
		}

		public static void destroyTweenFromTweenComponent(EntityBase entity, Str key)
		{
			TweenComponent tweens = entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex);
			if (tweens != null)
			{
				tweens.destroyTween(key);
			}
		}

		/// <summary>
		/// Shows the animator's view from the given camera (0 to 7) and keeps the entity's
		/// CompassDirection in step.
		/// </summary>
		public static void setCamera(EntityBase entity, int camera)
		{
			CompassDirection direction = entity.GetComponent<CompassDirection>(CompassDirection.TypeIndex);
			if (direction != null)
			{
				direction.SetDirection(camera);
			}
			MeshAnimationState state = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			if (state != null && state.meshAnimator != null)
			{
				state.meshAnimator.setCameraIndex(camera);
			}
		}

		/// <summary>
		/// Turns the entity to face the point: the camera nearest the direction from its position.
		/// </summary>
		public static void rotateEntityToPoint(EntityBase entity, Vector2 point)
		{
			TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			if (transform == null)
			{
				return;
			}
			Vector3 from = transform.getPosition();
			Vector3 delta = new Vector3(point.x - from.x, point.y - from.y, 0f);
			setCamera(entity, CompassDirection.DirectionFromAngle(SteeringVelocityUtils.vectorToOrientation(delta)));
		}
	}
}
