using System;
using System.Threading;

namespace App.Jobs
{
	public class OrderedLock : IDisposable
	{
		private readonly object o1;
		private readonly object o2;

		/// <summary>
		/// Locks are always taken in hash order so two threads locking the same pair cannot
		/// deadlock. Equal hashes give no fixed order.
		/// </summary>
		public OrderedLock(object o1, object o2)
		{
			if (o1.GetHashCode() < o2.GetHashCode())
			{
				this.o1 = o1;
				this.o2 = o2;
			}
			else
			{
				this.o2 = o1;
				this.o1 = o2;
			}

			Monitor.Enter(this.o1);
			Monitor.Enter(this.o2);
		}

		public void Dispose()
		{
			// Released in reverse order of taking.
			Monitor.Exit(o2);
			Monitor.Exit(o1);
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
