using Alignments;
using App.Cheats;
using App.Jobs;
using ni.utils.bits;

namespace App.Editor.Events
{
	/// <summary>
	/// Runs the per-frame input step (BaseObject._update: hover, clicks, drag) of every object
	/// registered for updates through its ClickComponent.
	/// </summary>
	public class InputSystem : IGameSystem
	{
		private readonly Bits aspect = GameContext.ParticlePool.GetAspect(typeof(ClickComponent));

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
				ClickComponent click = entity.GetComponent<ClickComponent>(ClickComponent.TypeIndex);
				if (click.runAtUpdatersList && click.baseObject != null)
				{
					click.baseObject._update();
				}
			}
		}
	}
}
