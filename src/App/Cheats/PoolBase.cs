using System.Collections.Generic;

namespace App.Cheats
{
	/// <summary>
	/// A pool of reusable objects: Obtain takes one (made by the factory when none is free), Free
	/// gives one back, cleaned by the cleaner if there is one. At most the set size is kept.
	/// </summary>
	public class PoolBase
	{
		private string key;

		private int maxSize;

		private IPoolFactory factory;

		private IPoolCleaner cleaner;

		private readonly Stack<object> free = new Stack<object>();

		/// <summary>
		/// Sets the pool up. The sizer may be null; the pool keeps maxSize objects at most.
		/// </summary>
		public void Setup(string key, int maxSize, IPoolFactory factory, IPoolCleaner cleaner, IPoolSizer sizer)
		{
			this.key = key;
			this.maxSize = maxSize;
			this.factory = factory;
			this.cleaner = cleaner;
		}

		public object Obtain()
		{
			if (free.Count > 0)
			{
				return free.Pop();
			}
			return string.IsNullOrEmpty(key) ? factory.Create() : factory.CreateNamed(key);
		}

		public void Free(object pooled)
		{
			if (cleaner != null)
			{
				cleaner.Reset(pooled);
			}
			if (free.Count < maxSize)
			{
				free.Push(pooled);
			}
		}
	}
}
