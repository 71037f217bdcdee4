using App.Cheats;

namespace Serialization.Values
{
	/// <summary>
	/// The level layer an entity's object is placed in.
	/// </summary>
	public class LayerComponent : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(LayerComponent)).GetIndex();

		public int layerNumber;

		public override void Reset()
		{
			layerNumber = 0;
		}
	}
}
