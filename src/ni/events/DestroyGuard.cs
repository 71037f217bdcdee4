using System.Collections.Generic;
using App.Jobs;
using ni.utils.str;

namespace ni.events
{
	/// <summary>
	/// Runs destroy hooks once. destroy() first marks the guard dead, then calls the added
	/// handlers in the order they were added, and the constructor's handler last. A handler that
	/// throws stops the ones after it and the exception reaches the caller of destroy; the guard
	/// stays dead either way.
	/// </summary>
	public class DestroyGuard
	{
		private readonly HookHandler myDestroyHandler;
		private readonly List<HookHandler> myHandlers = new List<HookHandler>();
		private readonly List<Str> myHandlerKeys = new List<Str>();
		private bool myIsAlive = true;

		public DestroyGuard(HookHandler destroyHandler = null)
		{
			myDestroyHandler = destroyHandler;
		}

		public bool isAlive()
		{
			return myIsAlive;
		}

		/// <summary>
		/// key, when given, lets getHandlerAndRemove take the handler back.
		/// </summary>
		public void addHandler(HookHandler handler, Str key = null)
		{
			myHandlers.Add(handler);
			myHandlerKeys.Add(key);
		}

		public void removeHandler(HookHandler handler)
		{
			int index = myHandlers.IndexOf(handler);
			if (index >= 0)
			{
				myHandlers.RemoveAt(index);
				myHandlerKeys.RemoveAt(index);
			}
		}

		/// <summary>
		/// The first handler added under key, taken out of the guard; null when there is none.
		/// </summary>
		public HookHandler getHandlerAndRemove(Str key)
		{
			int index = myHandlerKeys.IndexOf(key);
			if (key == null || index < 0)
			{
				return null;
			}
			HookHandler handler = myHandlers[index];
			myHandlers.RemoveAt(index);
			myHandlerKeys.RemoveAt(index);
			return handler;
		}

		/// <summary>
		/// Does nothing once the guard is dead.
		/// </summary>
		public void destroy()
		{
			if (!myIsAlive)
			{
				return;
			}
			myIsAlive = false;

			HookHandler[] handlers = myHandlers.ToArray();
			myHandlers.Clear();
			myHandlerKeys.Clear();
			for (int i = 0; i < handlers.Length; i++)
			{
				handlers[i]();
			}

			if (myDestroyHandler != null)
			{
				myDestroyHandler();
			}
		}
	}
}
