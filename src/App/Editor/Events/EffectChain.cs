/*
 * Runs each policy in effects on an entity in list order; Reset empties the list, and subclasses
 * can override apply.
 */
using Alignments;
using App.Cheats;

namespace App.Editor.Events
{
	public class EffectChain : IComponent
	{
		public ActionList<IEntityPolicy> effects = new ActionList<IEntityPolicy>(8);

		public virtual void apply(Entity entity)
		{
			for (int i = 0; i < effects.GetCount(); i++)
			{
				effects.GetAt(i).apply(entity);
			}
		}

		public override void Reset()
		{
			effects.Clear();
		}
	} 
}
