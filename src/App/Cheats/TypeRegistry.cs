using System;
using System.Collections.Generic;

namespace App.Cheats
{
	/// <summary>
	/// Gives every component type a small dense index, in the order the types ask for one.
	/// Entities store their components in an array under these indices.
	/// </summary>
	public class TypeRegistry
	{
		private static readonly Dictionary<Type, TypeRegistry> registryByType = new Dictionary<Type, TypeRegistry>();

		private static readonly List<TypeRegistry> registryByIndex = new List<TypeRegistry>();

		private readonly Type type;

		private readonly int index;

		private TypeRegistry(Type type, int index)
		{
			this.type = type;
			this.index = index;
		}

		/// <summary>
		/// The entry of the type, registered on first use.
		/// </summary>
		public static TypeRegistry GetEntry(Type type)
		{
			lock (registryByType)
			{
				TypeRegistry entry;
				if (!registryByType.TryGetValue(type, out entry))
				{
					entry = new TypeRegistry(type, registryByIndex.Count);
					registryByType.Add(type, entry);
					registryByIndex.Add(entry);
				}
				return entry;
			}
		}

		/// <summary>
		/// The type's index.
		/// </summary>
		public int GetIndex()
		{
			return index;
		}
	}
}
