/*
 * Holds one boolean flag for an entity, reset to false.
 */
using App.Cheats;

namespace App.Editor.Events
{
	public class FlagHolder : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(FlagHolder)).GetIndex();

		public bool flag;

		public override void Reset()
		{
			flag = false;
		}
	} 
}
