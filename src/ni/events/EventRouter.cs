using System;
using System.Collections.Generic;

namespace ni.events
{
	/// <summary>
	/// Delivers each fired event to the listeners registered for its exact type, in the order they
	/// started listening. A listener added during a delivery first hears the next event; one that
	/// unlistens during a delivery is not called again.
	/// </summary>
	public class EventRouter
	{
		private readonly Dictionary<Type, List<Holder>> myListeners = new Dictionary<Type, List<Holder>>();

		public IListenerHolder registerListener<T>(EventCallback<T> listener) where T : AbstractEvent
		{
			var holder = new Holder<T>(this, listener);
			holder.listen();
			return holder;
		}

		public void fireEvent<T>(T arg) where T : AbstractEvent
		{
			List<Holder> list;
			if (!myListeners.TryGetValue(arg.GetType(), out list) || list.Count == 0)
			{
				return;
			}

			Holder[] snapshot = list.ToArray();
			for (int i = 0; i < snapshot.Length; i++)
			{
				if (snapshot[i].myIsListening)
				{
					snapshot[i].deliver(arg);
				}
			}
		}

		private void add(Type eventType, Holder holder)
		{
			List<Holder> list;
			if (!myListeners.TryGetValue(eventType, out list))
			{
				list = new List<Holder>();
				myListeners.Add(eventType, list);
			}
			list.Add(holder);
		}

		private void remove(Type eventType, Holder holder)
		{
			List<Holder> list;
			if (myListeners.TryGetValue(eventType, out list))
			{
				list.Remove(holder);
			}
		}

		private abstract class Holder : IListenerHolder
		{
			internal bool myIsListening;
			protected readonly EventRouter myRouter;

			protected Holder(EventRouter router)
			{
				myRouter = router;
			}

			protected abstract Type getEventType();

			internal abstract void deliver(AbstractEvent evt);

			/// <summary>
			/// Does nothing while already listening, so the listener is never called twice.
			/// </summary>
			public void listen()
			{
				if (!myIsListening)
				{
					myIsListening = true;
					myRouter.add(getEventType(), this);
				}
			}

			public void unlisten()
			{
				if (myIsListening)
				{
					myIsListening = false;
					myRouter.remove(getEventType(), this);
				}
			}
		}

		private sealed class Holder<T> : Holder where T : AbstractEvent
		{
			private readonly EventCallback<T> myCallback;

			public Holder(EventRouter router, EventCallback<T> callback) : base(router)
			{
				myCallback = callback;
			}

			protected override Type getEventType()
			{
				return typeof(T);
			}

			internal override void deliver(AbstractEvent evt)
			{
				myCallback((T) evt);
			}
		}
	}
}
