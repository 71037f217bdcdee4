/*
 * Holds a string for an entity; it starts as null and Reset sets it to empty.
 */
using App.Cheats;

namespace App.Editor.Events
{
	public class TextHolder : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(TextHolder)).GetIndex();

		public string text;

		public override void Reset()
		{
			text = string.Empty;
		}
	} 
}
