using System.Collections.Generic;
using App.Editor.Events;
using App.Jobs;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
	/// <summary>
	/// One entry of "roles" in a Config/descriptors file: what a kind of object is (role, role
	/// type, the animator it is made of, optionally for one sequence and one object name) and the
	/// features it gets. Binding an entity gives it these features.
	/// Keys: role, roleType, name, sequence, objName, iconName, description, localizedName,
	/// selectorType ("big", "small" or "no"), selectorColor, spotBlocker, baseRole ("a;b"),
	/// features [{name, ...}].
	/// </summary>
	public class GameObjectDescriptor
	{
		private Str myRole = Str.Empty;
		private Str myRoleType = Str.Empty;
		private Str myName = Str.Empty;
		private Str mySequence = Str.Empty;
		private string myObjName = string.Empty;
		private Str myIconName = Str.Empty;
		private string myDescription = string.Empty;
		private string myLocalizedName = string.Empty;
		private string mySelectorType = string.Empty;
		private Str mySelectorColor = Str.Empty;
		private bool mySpotBlocker;
		private List<Str> myBaseRoles;
		private readonly List<FeatureBase> myFeatures = new List<FeatureBase>();
		private readonly List<Entity> myBoundEntities = new List<Entity>();

		public void unSerialize(JsonSerializer serializer)
		{
			myRole = serializer.getStr("role");
			myRoleType = serializer.getStr("roleType");
			myName = serializer.getStr("name");
			mySequence = serializer.getStr("sequence");
			myObjName = serializer.getString("objName");
			myIconName = serializer.getStr("iconName");
			myDescription = serializer.getString("description");
			myLocalizedName = serializer.getString("localizedName");
			mySelectorType = serializer.getString("selectorType");
			mySelectorColor = serializer.getStr("selectorColor");
			mySpotBlocker = serializer.getBool("spotBlocker");

			string baseRoles = serializer.getString("baseRole");
			if (!string.IsNullOrEmpty(baseRoles))
			{
				myBaseRoles = new List<Str>();
				foreach (string baseRole in baseRoles.Split(';'))
				{
					if (baseRole.Length > 0)
					{
						myBaseRoles.Add(Str.create(baseRole));
					}
				}
			}

			JsonSerializer.Array features = serializer.getArray("features");
			if (features != null)
			{
				for (int i = 0; i < features.size(); i++)
				{
					addFeature(FeatureFabric.loadFromJson(features.getItem(i)));
				}
			}
		}

		/// <summary>
		/// The lookup key: name, then "#sequence" and "$objName" when they are set, e.g.
		/// "door#open$3".
		/// </summary>
		public Str getKey()
		{
			string key = myName.String;
			if (!Str.isNullOrEmpty(mySequence))
			{
				key += "#" + mySequence.String;
			}
			if (!string.IsNullOrEmpty(myObjName))
			{
				key += "$" + myObjName;
			}
			return Str.create(key);
		}

		public Str getRole()
		{
			return myRole;
		}

		public Str getRoleType()
		{
			return myRoleType;
		}

		/// <summary>
		/// The animator the objects of this kind are made of.
		/// </summary>
		public Str getName()
		{
			return myName;
		}

		public void setName(Str name)
		{
			myName = name;
		}

		public Str getSequence()
		{
			return mySequence;
		}

		public string getObjName()
		{
			return myObjName;
		}

		public Str getIconName()
		{
			return myIconName;
		}

		public string getDescription()
		{
			return myDescription;
		}

		public string getLocalizedName()
		{
			return myLocalizedName;
		}

		public void setLocalizedName(string localizedName)
		{
			myLocalizedName = localizedName;
		}

		public string getSelectorType()
		{
			return mySelectorType;
		}

		public Str getSelectorColor()
		{
			return mySelectorColor;
		}

		public bool isSpotBlocker()
		{
			return mySpotBlocker;
		}

		/// <summary>
		/// Roles whose entities can serve as this role's base, or null when none are named.
		/// </summary>
		public List<Str> getBaseRole()
		{
			return myBaseRoles;
		}

		public void addFeature(FeatureBase feature)
		{
			myFeatures.Add(feature);
		}

		/// <summary>
		/// The first feature with that name, or null.
		/// </summary>
		public FeatureBase getFeature(Str name)
		{
			for (int i = 0; i < myFeatures.Count; i++)
			{
				if (myFeatures[i].getName() == name)
				{
					return myFeatures[i];
				}
			}
			return null;
		}

		public List<Entity> getBoundEntities()
		{
			return myBoundEntities;
		}

		/// <summary>
		/// Gives the entity this descriptor (its FeatureCallbacks) and binds every feature to it,
		/// then runs the manager's bind hook. Binding a bound entity again does nothing.
		/// </summary>
		public void bind(Entity entity)
		{
			if (myBoundEntities.Contains(entity))
			{
				return;
			}
			FeatureCallbacks callbacks = entity.AddComponent<FeatureCallbacks>(GameContext.ParticlePool.CreateComponent<FeatureCallbacks>());
			callbacks.descriptor = this;
			myBoundEntities.Add(entity);
			for (int i = 0; i < myFeatures.Count; i++)
			{
				myFeatures[i].bind(entity);
			}
			if (GameObjectDescriptorManager.bindHook != null)
			{
				GameObjectDescriptorManager.bindHook(entity, this);
			}
		}

		/// <summary>
		/// Unbinds every feature from the entity and runs the manager's unbind hook. The entity
		/// keeps this descriptor in its FeatureCallbacks; unbinding an unbound entity does nothing.
		/// </summary>
		public void unbind(Entity entity)
		{
			if (!myBoundEntities.Remove(entity))
			{
				return;
			}
			for (int i = 0; i < myFeatures.Count; i++)
			{
				myFeatures[i].unbind(entity);
			}
			if (GameObjectDescriptorManager.unbindHook != null)
			{
				GameObjectDescriptorManager.unbindHook(entity, this);
			}
		}
	}
}
