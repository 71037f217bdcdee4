using System;
using Alignments;
using App.Cheats;

namespace App.Jobs
{
	/// <summary>
	/// The per-frame half of JobProcessor. Add, Resume and Cancel only queue a request; the next
	/// tick applies the requests in order, so a job added during a tick runs on a later one.
	/// Times are milliseconds of the processor's clock (game or real time).
	/// </summary>
	public partial class JobProcessor
	{
		/// <summary>
		/// The tick, called once a frame: applies the queued requests, advances the clock, runs
		/// every job that is due, then calls the elapsed listeners.
		/// </summary>
		public void Tick()
		{
			applyRequests();

			float now = ClickBlocker.getTime(myIsRealTime);
			float elapsed = now - myTime;
			myTime = now;
			long time = GetTime();

			if (time >= myNextDueTime)
			{
				runDueJobs(time);
			}

			notifyListeners(elapsed);
		}

		/// <summary>
		/// A cancel takes effect at once for the job's state (IsFinished), and in the queue on the
		/// next tick.
		/// </summary>
		private void scheduleJob(Job job, bool cancel)
		{
			job.IsFinished = cancel;

			var node = new Node2<Job>(job, cancel, null);
			if (myLastJob == null)
			{
				myFirstJob = node;
			}
			else
			{
				myLastJob.Next = node;
			}
			myLastJob = node;
		}

		/// <summary>
		/// Runs before the clock advances, so the due time counts from the tick on which the job
		/// was scheduled.
		/// </summary>
		private void applyRequests()
		{
			Node2<Job> node = myFirstJob;
			myFirstJob = null;
			myLastJob = null;

			long time = GetTime();
			for (; node != null; node = node.Next)
			{
				Job job = node.Value;
				if (myActiveIds.Remove(job.Id))
				{
					myQueue.remove(job);
				}

				if (node.IsMarked)
				{
					job.IsFinished = true;
				}
				else
				{
					job.IsFinished = false;
					job.StartTime = time;
					job.DueTime = time + job.ScheduledTime;
					enqueue(job);
				}
			}

			updateNextDueTime();
		}

		private void runDueJobs(long time)
		{
			while (myQueue.count() > 0)
			{
				WorkQueueEntry entry = myQueue.peek();
				Job job = (Job) entry.getValue();
				if (job.DueTime > time)
				{
					break;
				}

				myQueue.remove(entry);
				myActiveIds.Remove(job.Id);

				// Cancelled earlier in this tick.
				if (job.IsFinished)
				{
					continue;
				}

				// A repeatable job with a simultaneity above zero runs that many times in all. A
				// last run is marked finished first, so the job itself may Resume it.
				bool repeat = job.Interval > 0 && (job.Priority <= 0 || job.ScheduleCount < job.Priority);
				if (!repeat)
				{
					job.IsFinished = true;
				}

				job.IsRunning = true;
				job.LastRunTime = time;
				ourWatcher.Restart();
				job.Run();
				if (ourWatcher.GetElapsedSeconds() > 0.1f)
				{
					ourWatcher.ReportSlowStep(job.Name);
				}
				job.IsRunning = false;

				if (repeat && !job.IsFinished)
				{
					++job.ScheduleCount;
					job.StartTime = time;
					job.DueTime = time + job.Interval;
					enqueue(job);
				}
			}

			updateNextDueTime();
		}

		private void enqueue(Job job)
		{
			myQueue.add(job);
			myActiveIds.Add(job.Id);
		}

		private void updateNextDueTime()
		{
			if (myQueue.count() > 0)
			{
				myNextDueTime = ((Job) myQueue.peek().getValue()).DueTime;
			}
			else
			{
				myNextDueTime = myIdleTime;
			}
		}

		/// <summary>
		/// Listener changes queued since the last tick are applied first; an exception from a
		/// listener goes to the hooks and the other listeners still run.
		/// </summary>
		private void notifyListeners(float elapsed)
		{
			for (int i = 0; i < myListenerChanges.Count; i++)
			{
				ListenerChange change = myListenerChanges[i];
				if (change.IsAdd)
				{
					myListeners.Add(change.Listener);
				}
				else
				{
					myListeners.Remove(change.Listener);
				}
			}
			myListenerChanges.Clear();

			for (int i = 0; i < myListeners.Count; i++)
			{
				try
				{
					myListeners[i](elapsed);
				}
				catch (Exception e)
				{
					if (myListener == null)
					{
						throw;
					}
					myListener.OnException(e);
				}
			}
		}
	}
}
