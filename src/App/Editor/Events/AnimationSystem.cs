using Alignments;
using App.Cheats;
using App.Jobs;
using ni.game.based;
using ni.utils.bits;

namespace App.Editor.Events
{
	/// <summary>
	/// Advances every enabled animator (the objects holding a StopHandlerComponent) by the real
	/// and the game frame time, then writes the pending changes of every TransformComponent to
	/// its object.
	/// </summary>
	public class AnimationSystem : IGameSystem
	{
		private readonly Bits animated = GameContext.ParticlePool.GetAspect(typeof(StopHandlerComponent));

		private readonly Bits transformed = GameContext.ParticlePool.GetAspect(typeof(TransformComponent));

		public void update(float dt)
		{
			float realDelta = ClickBlocker.getDeltaTime(false);
			float gameDelta = ClickBlocker.getDeltaTime(true);
			ComponentList<EntityBase> entities = GameContext.ParticlePool.GetEntities(animated);
			for (int i = 0; i < entities.GetCount(); i++)
			{
				EntityBase entity = entities.GetAt(i);
				if (!entity.isAlive())
				{
					continue;
				}
				StopHandlerComponent handler = entity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
				BaseObject animator = handler.activeObject as BaseObject;
				if (handler.isEnabled && animator != null)
				{
					animator.update(realDelta, gameDelta);
				}
			}

			entities = GameContext.ParticlePool.GetEntities(transformed);
			for (int i = 0; i < entities.GetCount(); i++)
			{
				EntityBase entity = entities.GetAt(i);
				TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
				if (entity.isAlive() && transform.isDirty)
				{
					transform.applyTransform();
				}
			}
		}
	}
}
