/*
 * Holds the entity's CommonSerializer, which DotRegistry's name lookups read; Reset clears it to
 * null.
 */
using App.Cheats;
using ni.serialization;

namespace App.Editor.Events
{
	public class SerializerHolder : IComponent
	{
		public CommonSerializer serializer;

		public static int TypeIndex = TypeRegistry.GetEntry(typeof(SerializerHolder)).GetIndex();

		public override void Reset()
		{
			serializer = null;
		}
	} 
}
