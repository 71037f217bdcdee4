using System;
using System.Threading;

namespace App.Jobs
{
	public class OrderedLock : IDisposable
	{
		private readonly object o1;
		private readonly object o2;
		private static readonly object tieLock = new object();
		private readonly bool tied;

		/// <summary>
		/// Locks are always taken in hash order so two threads locking the same pair cannot
		/// deadlock. Equal hashes are first serialised through a shared tie lock.
		/// </summary>
		public OrderedLock(object o1, object o2)
		{
			int h1 = o1.GetHashCode();
			int h2 = o2.GetHashCode();
			tied = h1 == h2;
			if (h1 < h2)
			{
				this.o1 = o1;
				this.o2 = o2;
			}
			else
			{
				this.o2 = o1;
				this.o1 = o2;
			}

			if (tied)
			{
				Monitor.Enter(tieLock);
			}
			Monitor.Enter(this.o1);
			Monitor.Enter(this.o2);
		}

		public void Dispose()
		{
			// Released in reverse order of taking.
			Monitor.Exit(o2);
			Monitor.Exit(o1);
			if (tied)
			{
				Monitor.Exit(tieLock);
			}
		}
	}

	/// <summary>
	/// Locks on itself, so outside code locking this object joins the same monitor.
	/// </summary>
	public class MonitorLock
	{
		public MonitorLock()
		{
		}

		public void Enter()
		{
			Monitor.Enter(this);
		}

		public void Exit()
		{
			Monitor.Exit(this);
		}

		public void PulseAll()
		{
			Monitor.PulseAll(this);
		}

		public void Wait()
		{
			Monitor.Wait(this);
		}

		public void WaitFor(int millisecondsTimeout)
		{
			Monitor.Wait(this, millisecondsTimeout);
		}
	}
}
