using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Jobs;
using ni.utils.bits;

namespace App.Editor.Events
{
	/// <summary>
	/// Turns an animator to the camera of its entity's CompassDirection whenever that direction
	/// changes (the direction is the camera index, 0 to 7). A direction is only followed from
	/// its first change on, so a fresh component does not turn the animator.
	/// </summary>
	public class CameraSystem : IGameSystem
	{
		private readonly Bits aspect = GameContext.ParticlePool.GetAspect(typeof(CompassDirection), typeof(MeshAnimationState));

		private readonly Dictionary<EntityBase, int> lastDirections = new Dictionary<EntityBase, int>();

		private readonly List<EntityBase> dead = new List<EntityBase>();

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
				int direction = entity.GetComponent<CompassDirection>(CompassDirection.TypeIndex).GetDirection();
				int last;
				if (lastDirections.TryGetValue(entity, out last) && last != direction)
				{
					MeshAnimationState state = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
					if (state.meshAnimator != null)
					{
						state.meshAnimator.setCameraIndex(direction);
					}
				}
				lastDirections[entity] = direction;
			}

			foreach (EntityBase entity in lastDirections.Keys)
			{
				if (!entity.isAlive())
				{
					dead.Add(entity);
				}
			}
			for (int i = 0; i < dead.Count; i++)
			{
				lastDirections.Remove(dead[i]);
			}
			dead.Clear();
		}
	}
}
