using System.Collections.Generic;
using App.Editor.Events;
using ni.game.logic.craft;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
	/// <summary>
	/// The descriptors of the data model (GameContext.ObjectDescriptors), found by role or by
	/// key ("name#sequence$objName"); creates entities for roles and binds entities to the
	/// descriptor that fits them. Also keeps the craft recipes of the descriptor files.
	/// </summary>
	public class GameObjectDescriptorManager
	{
		public delegate Entity EntityFabric();

		public delegate void RoleTypeHandler(Entity entity, Str role);

		public delegate void DescriptorHook(Entity entity, GameObjectDescriptor descriptor);

		/// <summary>
		/// Run after an entity was bound to a descriptor.
		/// </summary>
		public static DescriptorHook bindHook;

		/// <summary>
		/// Run after an entity was unbound from a descriptor.
		/// </summary>
		public static DescriptorHook unbindHook;

		private static readonly Str str_play0 = Str.create("play0");

		private readonly List<GameObjectDescriptor> myDescriptors = new List<GameObjectDescriptor>();

		private readonly Dictionary<Str, GameObjectDescriptor> myDescriptorsByRole = new Dictionary<Str, GameObjectDescriptor>();

		private readonly Dictionary<Str, GameObjectDescriptor> myDescriptorsByKey = new Dictionary<Str, GameObjectDescriptor>();

		private readonly Dictionary<Str, EntityFabric> myRoleFabrics = new Dictionary<Str, EntityFabric>();

		private readonly Dictionary<Str, RoleTypeHandler> myRoleTypeHandlers = new Dictionary<Str, RoleTypeHandler>();

		private readonly Dictionary<Str, CraftRecipe> myCraftRecipes = new Dictionary<Str, CraftRecipe>();

		/// <summary>
		/// The first descriptor registered for a role and for a key is the one found by them.
		/// </summary>
		public void registerDescriptor(GameObjectDescriptor descriptor)
		{
			myDescriptors.Add(descriptor);
			if (!myDescriptorsByRole.ContainsKey(descriptor.getRole()))
			{
				myDescriptorsByRole.Add(descriptor.getRole(), descriptor);
			}
			Str key = descriptor.getKey();
			if (!myDescriptorsByKey.ContainsKey(key))
			{
				myDescriptorsByKey.Add(key, descriptor);
			}
		}

		public void registerCraftDescriptor(JsonSerializer serializer)
		{
			CraftRecipe recipe = new CraftRecipe();
			recipe.unSerialize(serializer);
			myCraftRecipes[recipe.getName()] = recipe;
		}

		public CraftRecipe getCraftRecipeByName(Str name)
		{
			CraftRecipe recipe;
			myCraftRecipes.TryGetValue(name, out recipe);
			return recipe;
		}

		public GameObjectDescriptor getDescriptor(Str role)
		{
			GameObjectDescriptor descriptor = null;
			if (role != null)
			{
				myDescriptorsByRole.TryGetValue(role, out descriptor);
			}
			return descriptor;
		}

		public GameObjectDescriptor getGameObjectDescriptor(Str key)
		{
			GameObjectDescriptor descriptor = null;
			if (key != null)
			{
				myDescriptorsByKey.TryGetValue(key, out descriptor);
			}
			return descriptor;
		}

		/// <summary>
		/// The most specific descriptor: "name#sequence$objName", then "name#sequence", then
		/// "name$objName", then "name".
		/// </summary>
		public GameObjectDescriptor getGameObjectDescriptor(Str name, Str sequence, Str objName)
		{
			if (Str.isNullOrEmpty(name))
			{
				return null;
			}
			string withSequence = Str.isNullOrEmpty(sequence) ? null : name.String + "#" + sequence.String;
			string objSuffix = Str.isNullOrEmpty(objName) ? null : "$" + objName.String;
			GameObjectDescriptor descriptor = null;
			if (withSequence != null && objSuffix != null)
			{
				descriptor = getGameObjectDescriptor(Str.create(withSequence + objSuffix));
			}
			if (descriptor == null && withSequence != null)
			{
				descriptor = getGameObjectDescriptor(Str.create(withSequence));
			}
			if (descriptor == null && objSuffix != null)
			{
				descriptor = getGameObjectDescriptor(Str.create(name.String + objSuffix));
			}
			if (descriptor == null)
			{
				descriptor = getGameObjectDescriptor(name);
			}
			return descriptor;
		}

		/// <summary>
		/// The descriptor fitting the entity's animator, its current sequence (play0 for objects
		/// that are no MeshAnimator) and its object name.
		/// </summary>
		public GameObjectDescriptor getGameObjectDescriptor(Entity entity)
		{
			if (entity == null)
			{
				return null;
			}
			MeshAnimationState animation = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			EntityNameIndex names = entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
			Str name = null;
			Str sequence = str_play0;
			if (animation != null && animation.meshAnimator != null)
			{
				name = animation.meshAnimator.getName();
				sequence = animation.meshAnimator.getCurrentSequenceName(false);
			}
			else if (names != null)
			{
				name = names.DefaultName;
			}
			return getGameObjectDescriptor(name, sequence, names != null ? names.Name : null);
		}

		/// <summary>
		/// Binds the entity to the descriptor fitting it now, or, when none fits, to the one it
		/// was made for. A different descriptor it was bound to is unbound first.
		/// </summary>
		public void bindEntity(Entity entity)
		{
			FeatureCallbacks callbacks = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			GameObjectDescriptor current = callbacks != null ? callbacks.descriptor : null;
			GameObjectDescriptor descriptor = getGameObjectDescriptor(entity) ?? current;
			if (descriptor == null)
			{
				return;
			}
			if (current != null && current != descriptor)
			{
				current.unbind(entity);
			}
			descriptor.bind(entity);
		}

		public void registerRoleFabric(Str role, EntityFabric fabric)
		{
			myRoleFabrics[role] = fabric;
		}

		/// <summary>
		/// An entity for the role, from the role's fabric or else from the role descriptor's
		/// animator (in its sequence and with its object name). With bind it is bound to the role
		/// descriptor; without, it only carries it until bindEntity. Null for an unknown role.
		/// </summary>
		public Entity createAndBindEntity(Str role, bool bind)
		{
			GameObjectDescriptor descriptor = getDescriptor(role);
			EntityFabric fabric;
			Entity entity;
			if (role != null && myRoleFabrics.TryGetValue(role, out fabric))
			{
				entity = fabric();
			}
			else if (descriptor != null)
			{
				entity = new MeshAnimatorSerializer(descriptor.getName(), descriptor.getSequence()).createEntity(null);
				if (!string.IsNullOrEmpty(descriptor.getObjName()))
				{
					entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex).BindEntity(entity, Str.create(descriptor.getObjName()));
				}
			}
			else
			{
				return null;
			}

			if (descriptor != null)
			{
				// The role type's handler gives the new entity what its kind needs (work and
				// movement for characters) before its features are bound.
				RoleTypeHandler handler = getRoleTypeHandler(descriptor.getRoleType());
				if (handler != null)
				{
					handler(entity, role);
				}
				if (bind)
				{
					descriptor.bind(entity);
				}
				else
				{
					entity.AddComponent<FeatureCallbacks>(App.Jobs.GameContext.ParticlePool.CreateComponent<FeatureCallbacks>()).descriptor = descriptor;
				}
			}
			return entity;
		}

		/// <summary>
		/// The entities bound to descriptors of the role, in a new list.
		/// </summary>
		public List<Entity> getEntitiesWithRole(Str role)
		{
			List<Entity> result = new List<Entity>();
			for (int i = 0; i < myDescriptors.Count; i++)
			{
				if (myDescriptors[i].getRole() == role)
				{
					result.AddRange(myDescriptors[i].getBoundEntities());
				}
			}
			return result;
		}

		public void registerRoleTypeHandler(Str roleType, RoleTypeHandler handler)
		{
			myRoleTypeHandlers[roleType] = handler;
		}

		/// <summary>
		/// The handler registered for the role type, or null.
		/// </summary>
		public RoleTypeHandler getRoleTypeHandler(Str roleType)
		{
			RoleTypeHandler handler = null;
			if (roleType != null)
			{
				myRoleTypeHandlers.TryGetValue(roleType, out handler);
			}
			return handler;
		}

		/// <summary>
		/// Level end: forgets the role fabrics of the level and unbinds every bound entity, so
		/// their features let go of what they hold (listeners, timers, worker base registrations).
		/// </summary>
		public void removeAllRoles()
		{
			myRoleFabrics.Clear();
			for (int i = 0; i < myDescriptors.Count; i++)
			{
				List<Entity> bound = new List<Entity>(myDescriptors[i].getBoundEntities());
				for (int j = 0; j < bound.Count; j++)
				{
					myDescriptors[i].unbind(bound[j]);
				}
			}
		}
	}
}
