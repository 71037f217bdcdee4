using Alignments;
using App.Cheats;
using App.Jobs;
using ni.utils.bits;
using Serialization.Values;

namespace App.Editor.Events
{
	/// <summary>
	/// Lets every behaviour-tree Blackboard think once a frame while game time runs; a paused game
	/// (no game time passing) leaves the brains where they are.
	/// </summary>
	public class TriggerSystem : IGameSystem
	{
		private readonly Bits aspect = GameContext.ParticlePool.GetAspect(typeof(BlackboardComponent));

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
				if (!entity.isAlive())
				{
					continue;
				}
				BlackboardComponent brain = entity.GetComponent<BlackboardComponent>(BlackboardComponent.TypeId);
				if (brain.blackboard != null)
				{
					brain.blackboard.think();
				}
			}
		}
	}
}
