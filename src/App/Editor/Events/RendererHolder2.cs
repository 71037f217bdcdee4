/*
 * Holds a RendererHolder reference for an entity, cleared to null on Reset.
 */
using App.Cheats;
using ni.animation;

namespace App.Editor.Events
{
	public class RendererHolder2 : IComponent
	{
		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(RendererHolder2)).GetIndex();

		public RendererHolder renderer;

		public override void Reset()
		{
			renderer = null;
		}
	} 
}
