using Alignments;
using App.Cheats;
using App.Jobs;
using ni.utils.bits;
using UnityEngine;

namespace App.Editor.Events
{
	/// <summary>
	/// Moves the units that follow a path: while a SpotPathState is set going (isCompleted), its
	/// entity walks from waypoint to waypoint at its PositionProvider speed (units per second of
	/// game time), facing the way it goes. It arrives when startSpot (if set) answers true or at
	/// the last waypoint; then isCompleted is cleared and onArrive runs.
	/// </summary>
	public class TimeSystem : IGameSystem
	{
		private readonly Bits aspect = GameContext.ParticlePool.GetAspect(typeof(SpotPathState), typeof(PositionProvider), typeof(TransformComponent));

		public void update(float dt)
		{
			if (dt <= 0f)
			{
				return;
			}
			ComponentList<EntityBase> entities = GameContext.ParticlePool.GetEntities(aspect);
			for (int i = 0; i < entities.GetCount(); i++)
			{
				EntityBase entity = entities.GetAt(i);
				SpotPathState path = entity.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
				if (entity.isAlive() && path.isCompleted)
				{
					walk(entity, path, dt);
				}
			}
		}

		private static void walk(EntityBase entity, SpotPathState path, float dt)
		{
			TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			float step = entity.GetComponent<PositionProvider>(PositionProvider.TypeIndex).provider() * dt;
			Vector3 position = transform.getPosition();
			Vector3 from = position;
			while (step > 0f && path.pointIndex < path.waypoints.Count)
			{
				Vector3 target = path.waypoints[path.pointIndex];
				float distance = new Vector2(target.x - position.x, target.y - position.y).magnitude;
				if (distance <= step)
				{
					position = target;
					step -= distance;
					path.pointIndex++;
				}
				else
				{
					position += (target - position) * (step / distance);
					step = 0f;
				}
			}
			transform.setPosition(position);

			CompassDirection direction = entity.GetComponent<CompassDirection>(CompassDirection.TypeIndex);
			if (direction != null && position != from)
			{
				direction.SetFromMovement(position, from);
			}

			bool arrived = (path.startSpot != null && path.startSpot()) || path.pointIndex >= path.waypoints.Count;
			if (arrived)
			{
				path.isCompleted = false;
				if (path.onArrive != null)
				{
					path.onArrive();
				}
			}
		}
	}
}
