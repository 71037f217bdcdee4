/*
 * Holds a single position for an entity, set back to the zero vector on Reset.
 */
using App.Cheats;
using UnityEngine;

namespace App.Editor.Events
{
	public class PositionHolder : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(PositionHolder)).GetIndex();

		public Vector3 position;

		public override void Reset()
		{
			position = Vector3.zero;
		}
	} 
}
