/*
 * Runs the inherited effect chain only while enabled is true; Reset empties the chain and turns it
 * back on.
 */
using App.Cheats;
using App.Editor.Events;

namespace Modifiers
{
	public class ToggleableEffect : EffectChain
	{
		public bool enabled = true;

		public override void apply(Entity entity)
		{
			if (enabled)
			{
				base.apply(entity);
			}
		}

		public override void Reset()
		{
			base.Reset();
			enabled = true;
		}

		public static int TypeIndex = TypeRegistry.GetEntry(typeof(ToggleableEffect)).GetIndex();
	} 
}
