/*
 * Indexes entities by name in one static table shared by all instances. Each component binds a
 * single entity and moves it from its old name's list to the new name's list when the name
 * changes, and Reset takes it out again. The static lookups read the same table.
 */
using System.Collections.Generic;
using App.Cheats;
using ni.utils.str;

namespace App.Editor.Events
{
	public class EntityNameIndex : IComponent
	{
		private static readonly Dictionary<Str, List<Entity>> entitiesByName = new Dictionary<Str, List<Entity>>();

		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(EntityNameIndex)).GetIndex();

		private static readonly Str defaultNewName = Str.create("newObject");

		private Str currentName = Str.Empty;

		private Str targetName = Str.Empty;

		private bool isLocked;

		private Str defaultName = defaultNewName;

		private Entity boundEntity;

		public override void Reset()
		{
			if (boundEntity != null)
			{
				UnbindEntity(currentName, boundEntity);
			}
			boundEntity = null;
			currentName = Str.Empty;
			targetName = Str.Empty;
			isLocked = false;
			defaultName = defaultNewName;
		}

		public Str Name
		{
			get
			{
				return currentName;
			}
		}

		public Str TargetName
		{
			get
			{
				return targetName;
			}
			set
			{
				targetName = value;
			}
		}

		public bool IsLocked
		{
			get
			{
				return isLocked;
			}
			set
			{
				isLocked = value;
			}
		}

		public Str DefaultName
		{
			get
			{
				return defaultName;
			}
			set
			{
				defaultName = value;
			}
		}

		/// <summary>
		/// Creates and stores an empty list for a name not seen before, so even lookups add a table
		/// entry; a null name throws.
		/// </summary>
		private static List<Entity> GetNameList(Str dotsConfig)
		{
			if (dotsConfig == null)
			{
				throw new NullArgumentException("name cannot be null");
			}
			List<Entity> value = null;
			entitiesByName.TryGetValue(dotsConfig, out value);
			if (value == null)
			{
				value = new List<Entity>();
				entitiesByName.Add(dotsConfig, value);
			}
			return value;
		}

		/// <summary>
		/// Binds the first entity passed and throws for any other. The entity leaves its old list
		/// before currentName is replaced, so a null name throws only after the entity has left
		/// that list and currentName has become null.
		/// </summary>
		public void BindEntity(Entity entity, Str name)
		{
			if (boundEntity == null)
			{
				boundEntity = entity;
			}
			else if (boundEntity != entity)
			{
				throw new NullArgumentException("Entity parameter is not same as previously set");
			}
			if (name != currentName)
			{
				if (!Str.isNullOrEmpty(currentName))
				{
					List<Entity> list = GetNameList(currentName);
					list.Remove(entity);
				}
				currentName = name;
				List<Entity> list2 = GetNameList(currentName);
				list2.Add(entity);
			}
		}

		public static List<Entity> GetEntities(Str name)
		{
			return GetNameList(name);
		}

		/// <summary>
		/// Returns the earliest-bound entity still bound to the name, or null when there is none.
		/// </summary>
		public static Entity GetFirstEntity(Str name)
		{
			List<Entity> list = GetNameList(name);
			if (list.Count == 0)
			{
				return null;
			}
			return list[0];
		}

		public static void UnbindEntity(Str name, Entity target)
		{
			List<Entity> list = GetNameList(name);
			list.Remove(target);
		}
	} 
}
