using App.Cheats;
using ni.game.based;

namespace App.Editor.Events
{
	public class SpotHolder : IComponent
	{
		public static int TypeIndex = TypeRegistry.A(typeof(SpotHolder)).A();

		public Spot spot;

		/// <summary>
		/// Only the reference is cleared on reuse.
		/// </summary>
		public override void Reset()
		{
			spot = null;
		}
	} 
}
