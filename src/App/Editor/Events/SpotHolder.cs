/*
 * Holds one Spot reference for an entity, cleared on Reset.
 */
using App.Cheats;
using ni.game.based;

namespace App.Editor.Events
{
	public class SpotHolder : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(SpotHolder)).GetIndex();

		public Spot spot;

		public override void Reset()
		{
			spot = null;
		}
	} 
}
