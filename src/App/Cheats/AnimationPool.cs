using System;
using System.Collections.Generic;
using Alignments;
using App.Editor.Events;
using CommandQueues;
using ni.utils.bits;

namespace App.Cheats
{
	/// <summary>
	/// Creates and pools entities and components, keeps the set of registered entities, and runs
	/// the registered systems once a frame. While the systems run, registering and releasing
	/// entities waits in a CommandQueue until they are done, so no system sees the set change
	/// under it.
	/// </summary>
	public class AnimationPool : IUpdateGate
	{
		private readonly int maxFreeEntities;

		private readonly int maxFreeComponents;

		private readonly Stack<Entity> freeEntities = new Stack<Entity>();

		private readonly Dictionary<Type, Stack<IComponent>> freeComponents = new Dictionary<Type, Stack<IComponent>>();

		private readonly List<EntityBase> entities = new List<EntityBase>();

		private readonly List<IGameSystem> systems = new List<IGameSystem>();

		private readonly CommandQueue pending;

		private bool updating;

		/// <summary>
		/// Up to maxFreeEntities released entities and maxFreeComponents released components of
		/// each type are kept for reuse.
		/// </summary>
		public AnimationPool(int maxFreeEntities, int maxFreeComponents)
		{
			this.maxFreeEntities = maxFreeEntities;
			this.maxFreeComponents = maxFreeComponents;
			pending = new CommandQueue(this);
		}

		bool IUpdateGate.IsUpdating()
		{
			return updating;
		}

		public Entity CreateEntity()
		{
			Entity entity = freeEntities.Count > 0 ? freeEntities.Pop() : new Entity();
			entity.Attach(this);
			return entity;
		}

		public T CreateComponent<T>() where T : IComponent, new()
		{
			Stack<IComponent> stack;
			if (freeComponents.TryGetValue(typeof(T), out stack) && stack.Count > 0)
			{
				return (T)stack.Pop();
			}
			return new T();
		}

		/// <summary>
		/// The entity joins the set the systems see (an entity made with new joins the pool too);
		/// a second call does nothing.
		/// </summary>
		public void Register(EntityBase entity)
		{
			if (entity != null && entity.isAlive())
			{
				entity.Adopt(this);
				pending.QueueFinish(entity);
			}
		}

		/// <summary>
		/// The entity is dead at once; it leaves the set and goes back to the pool with its
		/// components. Releasing a dead entity does nothing.
		/// </summary>
		public void Release(EntityBase entity)
		{
			if (entity != null && entity.isAlive())
			{
				entity.Kill();
				entity.Adopt(this);
				pending.QueueCancel(entity);
			}
		}

		public T Add<T>(T system) where T : IGameSystem
		{
			systems.Add(system);
			return system;
		}

		/// <summary>
		/// Runs every system in the order they were added, then carries out the registrations and
		/// releases made meanwhile.
		/// </summary>
		public void update(float dt)
		{
			updating = true;
			try
			{
				for (int i = 0; i < systems.Count; i++)
				{
					systems[i].update(dt);
				}
			}
			finally
			{
				updating = false;
				pending.Flush();
			}
		}

		/// <summary>
		/// The pattern of entities having every one of the given component types.
		/// </summary>
		public Bits GetAspect(params Type[] types)
		{
			Bits aspect = new Bits();
			for (int i = 0; i < types.Length; i++)
			{
				aspect.set(TypeRegistry.GetEntry(types[i]).GetIndex());
			}
			return aspect;
		}

		/// <summary>
		/// The live registered entities matching the pattern, in registration order.
		/// </summary>
		public ComponentList<EntityBase> GetEntities(Bits aspect)
		{
			ActionList<EntityBase> result = new ActionList<EntityBase>(16);
			for (int i = 0; i < entities.Count; i++)
			{
				EntityBase entity = entities[i];
				if (entity.isAlive() && entity.GetMask().containsAll(aspect))
				{
					result.Add(entity);
				}
			}
			return result;
		}

		internal void Activate(EntityBase entity)
		{
			if (!entity.registered && entity.isAlive())
			{
				entity.registered = true;
				entities.Add(entity);
			}
		}

		internal void Retire(EntityBase entity)
		{
			if (entity.registered)
			{
				entity.registered = false;
				entities.Remove(entity);
			}
			entity.ClearComponents();
			if (freeEntities.Count < maxFreeEntities && entity.GetType() == typeof(Entity))
			{
				freeEntities.Push((Entity)entity);
			}
		}

		internal void Recycle(IComponent component)
		{
			component.Reset();
			Stack<IComponent> stack;
			if (!freeComponents.TryGetValue(component.GetType(), out stack))
			{
				stack = new Stack<IComponent>();
				freeComponents.Add(component.GetType(), stack);
			}
			if (stack.Count < maxFreeComponents)
			{
				stack.Push(component);
			}
			else
			{
				component.OnDispose();
			}
		}
	}
}
