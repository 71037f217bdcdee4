using Alignments;
using ni.utils.bits;

namespace App.Cheats
{
	/// <summary>
	/// An entity of the AnimationPool: at most one component per component type, stored under
	/// the type's TypeRegistry index. App.Editor.Events.Entity is the concrete kind.
	/// </summary>
	public abstract class EntityBase
	{
		private IComponent[] components = new IComponent[32];

		private readonly ActionList<IComponent> componentList = new ActionList<IComponent>(8);

		private readonly Bits mask = new Bits();

		private AnimationPool pool;

		private bool alive = true;

		internal bool registered;

		internal void Attach(AnimationPool owner)
		{
			pool = owner;
			alive = true;
		}

		/// <summary>
		/// An entity made outside the pool (a subclass made with new) becomes the pool's when it
		/// is registered.
		/// </summary>
		internal void Adopt(AnimationPool owner)
		{
			if (pool == null)
			{
				pool = owner;
			}
		}

		internal void Kill()
		{
			alive = false;
		}

		internal Bits GetMask()
		{
			return mask;
		}

		/// <summary>
		/// The component stored under typeIndex, or null when the entity has none.
		/// </summary>
		public T GetComponent<T>(int typeIndex) where T : IComponent
		{
			if (typeIndex < 0 || typeIndex >= components.Length)
			{
				return null;
			}
			return components[typeIndex] as T;
		}

		/// <summary>
		/// Adds the component unless the entity already has one of its type; then the present
		/// one is kept, the given one goes back to the pool, and the present one is returned.
		/// </summary>
		public IComponent AddComponent(IComponent component)
		{
			int typeIndex = TypeRegistry.GetEntry(component.GetType()).GetIndex();
			if (typeIndex >= components.Length)
			{
				System.Array.Resize(ref components, System.Math.Max(typeIndex + 1, components.Length * 2));
			}
			IComponent present = components[typeIndex];
			if (present != null)
			{
				if (present != component && pool != null)
				{
					pool.Recycle(component);
				}
				return present;
			}
			components[typeIndex] = component;
			componentList.Add(component);
			mask.set(typeIndex);
			return component;
		}

		public T AddComponent<T>(IComponent component) where T : IComponent
		{
			return (T)AddComponent(component);
		}

		public bool HasEntityComponent(int typeIndex)
		{
			return GetComponent<IComponent>(typeIndex) != null;
		}

		/// <summary>
		/// The components in the order they were added.
		/// </summary>
		public ComponentList<IComponent> getComponents()
		{
			return componentList;
		}

		/// <summary>
		/// False once the entity was released to the pool, even while the release itself waits
		/// for the systems to finish their frame.
		/// </summary>
		public bool isAlive()
		{
			return alive;
		}

		public App.Editor.Events.Entity getEntity()
		{
			return (App.Editor.Events.Entity)this;
		}

		/// <summary>
		/// The entity of the object its own object hangs under (BaseObject.getParent), or null.
		/// </summary>
		public EntityBase getParent()
		{
			App.Editor.Events.TransformComponent transform = GetComponent<App.Editor.Events.TransformComponent>(App.Editor.Events.TransformComponent.TypeIndex);
			ni.game.based.BaseObject view = transform != null ? transform.getBaseObject() : null;
			ni.game.based.BaseObject parent = view != null ? view.getParent() : null;
			return parent != null ? parent.getEntity() : null;
		}

		/// <summary>
		/// Second half of AnimationPool.Register: the entity joins the set the systems see.
		/// </summary>
		public void Activate()
		{
			if (pool != null)
			{
				pool.Activate(this);
			}
		}

		/// <summary>
		/// Second half of AnimationPool.Release: the entity leaves the set the systems see and it
		/// and its components go back to the pool.
		/// </summary>
		public void Retire()
		{
			if (pool != null)
			{
				pool.Retire(this);
			}
		}

		/// <summary>
		/// Resets every component and hands it to the pool, leaving the entity empty.
		/// </summary>
		internal void ClearComponents()
		{
			for (int i = 0; i < componentList.GetCount(); i++)
			{
				IComponent component = componentList.GetAt(i);
				pool.Recycle(component);
			}
			componentList.Clear();
			System.Array.Clear(components, 0, components.Length);
			mask.clear();
		}
	}
}
