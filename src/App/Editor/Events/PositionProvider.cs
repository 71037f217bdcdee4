/*
 * Holds a float getter that starts as InitialValue and becomes DefaultValue after Reset; both
 * return 0.
 */
using App.Cheats;
using App.Jobs;

namespace App.Editor.Events
{
	public class PositionProvider : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(PositionProvider)).GetIndex();

		public FloatGetter provider;

		private static FloatGetter defaultProvider;

		private static FloatGetter initialProvider;

		public PositionProvider()
		{
            if (initialProvider == null)
            {
                // Caching the delegate in a static lets every instance share one object instead of
                // allocating a new delegate for each construction or reset.
                initialProvider = InitialValue;
            }
            provider = initialProvider;
		}

		public override void Reset()
		{
            provider = defaultProvider ?? (defaultProvider = DefaultValue);
		}

		private static float DefaultValue()
		{
			return 0f;
		}

		private static float InitialValue()
		{
			return 0f;
		}
	} 
}
