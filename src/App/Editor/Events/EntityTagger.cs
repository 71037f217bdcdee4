/*
 * Tags entities through a static tag-to-entities table shared by all instances, while each
 * component records its own tags and the one entity it serves. It also holds x and y scales whose
 * setters fire onChanged.
 */
using System.Collections.Generic;
using App.Cheats;
using App.Jobs;
using ni.utils.str;

namespace App.Editor.Events
{
	public class EntityTagger : IComponent
	{
		private static Dictionary<Str, List<Entity>> entitiesByTag = new Dictionary<Str, List<Entity>>();

		private Entity entity;

		public List<Str> tags = new List<Str>();

		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(EntityTagger)).GetIndex();

		public Callback onChanged;

		private float xScale = 1f;

		private float yScale = 1f;

		/// <summary>
		/// Sets the scales back to 1 without firing onChanged. Tag entries are removed through the
		/// entity's EntityTagger before the tag list is cleared.
		/// </summary>
		public override void Reset()
		{
			xScale = 1f;
			yScale = 1f;
			if (entity != null && tags.Count > 0)
			{
				RemoveFromAllTags(entity);
			}
			entity = null;
			tags.Clear();
		}

		/// <summary>
		/// Creates an empty list on a miss, so IsTagged and GetFirstTagged add table entries too; a
		/// null tag throws from the Dictionary.
		/// </summary>
		public static List<Entity> GetTagEntities(Str tag)
		{
			List<Entity> value = null;
			entitiesByTag.TryGetValue(tag, out value);
			if (value == null)
			{
				value = new List<Entity>();
				entitiesByTag.Add(tag, value);
			}
			return value;
		}

		/// <summary>
		/// The first call binds the entity, even when the tag is empty, and later calls with
		/// another entity throw. Empty and repeated tags are ignored.
		/// </summary>
		public void AddTag(Entity target, Str tag)
		{
			if (entity == null)
			{
				entity = target;
			}
			else if (entity != target)
			{
				throw new NullArgumentException("Entity parameter is not same as previously set");
			}
			if (!Str.isNullOrEmpty(tag) && !tags.Contains(tag))
			{
				List<Entity> list = GetTagEntities(tag);
				list.Add(target);
				tags.Add(tag);
			}
		}

		public void RemoveTag(Entity target, Str tag)
		{
			if (entity == null)
			{
				entity = target;
			}
			else if (entity != target)
			{
				throw new NullArgumentException("Entity parameter is not same as previously set");
			}
			if (!Str.isNullOrEmpty(tag) && tags.Contains(tag))
			{
				List<Entity> list = GetTagEntities(tag);
				list.Remove(target);
				tags.Remove(tag);
			}
		}

		public static EntityBase GetFirstTagged(Str tag)
		{
			List<Entity> list = GetTagEntities(tag);
			if (list.Count == 0)
			{
				return null;
			}
			return list[0];
		}

		public float GetXScale()
		{
			return xScale;
		}

		public float GetYScale()
		{
			return yScale;
		}

		public void SetXScale(float value)
		{
			xScale = value;
			if (onChanged != null)
			{
				onChanged();
			}
		}

		public void SetYScale(float value)
		{
			yScale = value;
			if (onChanged != null)
			{
				onChanged();
			}
		}

		/// <summary>
		/// Does a linear scan of the tag's list.
		/// </summary>
		public static bool IsTagged(Entity target, Str tag)
		{
			List<Entity> list = GetTagEntities(tag);
			for (int i = 0; i < list.Count; i++)
			{
				if (target == list[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Leaves the component's own tag list as it is; Reset clears that list afterwards.
		/// </summary>
		public static void RemoveFromAllTags(Entity target)
		{
			EntityTagger value = target.GetComponent<EntityTagger>(TypeIndex);
			if (value != null)
			{
				List<Str> list = value.tags;
				for (int i = 0; i < list.Count; i++)
				{
					Str key = list[i];
					List<Entity> list2 = GetTagEntities(key);
					// The tag lists hold the target as an Entity (getEntity()).
					list2.Remove((Entity)(object)target.getEntity());
				}
			}
		}
	} 
}
