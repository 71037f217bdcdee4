using App.Cheats;
using ni.animation;

namespace App.Editor.Events
{
	public class RendererHolder2 : IComponent
	{
		public static readonly int TypeIndex = TypeRegistry.A(typeof(RendererHolder2)).A();

		public RendererHolder renderer;

		/// <summary>
		/// Only the reference is dropped. The holder itself is left alone.
		/// </summary>
		public override void Reset()
		{
			renderer = null;
		}
	} 
}
