using Alignments;
using App.Cheats;
using App.Jobs;
using Modifiers;
using ni.game.based;
using ni.utils.bits;

namespace App.Editor.Events
{
	/// <summary>
	/// Releases the entities whose object went away with an unloaded level (its GameObject was
	/// destroyed) while the entity itself stayed behind, after running the entity's policy chain
	/// (its ToggleableEffect). Called each frame and once more when a level is unloaded.
	/// </summary>
	public class LevelUnloadPolicySystem : IGameSystem
	{
		private readonly Bits aspect = GameContext.ParticlePool.GetAspect(typeof(TransformComponent), typeof(ToggleableEffect));

		public void update(float dt)
		{
			ComponentList<EntityBase> entities = GameContext.ParticlePool.GetEntities(aspect);
			for (int i = 0; i < entities.GetCount(); i++)
			{
				EntityBase entity = entities.GetAt(i);
				if (!entity.isAlive())
				{
					continue;
				}
				BaseObject view = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject();
				// A destroyed object still is a C# reference but compares equal to null.
				if (!ReferenceEquals(view, null) && view == null)
				{
					entity.GetComponent<ToggleableEffect>(ToggleableEffect.TypeIndex).apply(entity.getEntity());
					GameContext.ParticlePool.Release(entity);
				}
			}
		}
	}
}
