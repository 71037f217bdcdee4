using System;
using System.Collections.Generic;
using Alignments;

namespace App.Jobs
{
	/// <summary>
	/// The worker half of JobScheduler. Schedule and Enqueue only append a request to a list under
	/// the listener lock; the background thread applies the requests in order, runs the due jobs on
	/// its own thread and sleeps until the next one is due or a request arrives. Times are real
	/// milliseconds.
	/// </summary>
	public partial class JobScheduler
	{
		/// <summary>
		/// A marked request cancels the job; its state (IsFinished) changes at once.
		/// </summary>
		private void scheduleJob(Job job, bool cancel)
		{
			job.IsFinished = cancel;

			try
			{
				myListenerLock.Enter();
				var node = new Node2<Job>(job, cancel, null);
				if (myLastJobListener == null)
				{
					myJobListeners = node;
				}
				else
				{
					myLastJobListener.Next = node;
				}
				myLastJobListener = node;
			}
			finally
			{
				myListenerLock.Exit();
			}

			// Wakes the worker if it is waiting for the next due time.
			try
			{
				myQueueLock.Enter();
				myQueueLock.PulseAll();
			}
			finally
			{
				myQueueLock.Exit();
			}
		}

		private void validateJobs()
		{
			try
			{
				Node2<Job> node;
				try
				{
					myListenerLock.Enter();
					node = myJobListeners;
					myJobListeners = null;
					myLastJobListener = null;
				}
				finally
				{
					myListenerLock.Exit();
				}

				long time = currentTime();
				var dueJobs = new List<Job>();
				long wait = MaxWaitMilliseconds;

				try
				{
					myQueueLock.Enter();
					for (; node != null; node = node.Next)
					{
						Job job = node.Value;
						if (myValidatedSet.Remove(job.Id))
						{
							myQueue.remove(job);
						}

						if (!node.IsMarked)
						{
							job.StartTime = time;
							job.DueTime = time + job.ScheduledTime;
							myQueue.add(job);
							myValidatedSet.Add(job.Id);
						}
					}

					while (myQueue.count() > 0)
					{
						WorkQueueEntry entry = myQueue.peek();
						Job job = (Job) entry.getValue();
						if (job.DueTime > time)
						{
							wait = Math.Min(wait, job.DueTime - time);
							break;
						}
						myQueue.remove(entry);
						myValidatedSet.Remove(job.Id);
						dueJobs.Add(job);
					}
				}
				finally
				{
					myQueueLock.Exit();
				}

				for (int i = 0; i < dueJobs.Count; i++)
				{
					runJob(dueJobs[i], time);
				}

				if (dueJobs.Count == 0)
				{
					try
					{
						myQueueLock.Enter();
						// Requests appended after the drain above are not waited on.
						if (myJobListeners == null && !myStopped)
						{
							myQueueLock.WaitFor((int) wait);
						}
					}
					finally
					{
						myQueueLock.Exit();
					}
				}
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

		/// <summary>
		/// A repeatable job goes back through the request list with its interval as delay; a
		/// simultaneity above zero limits it to that many runs.
		/// </summary>
		private void runJob(Job job, long time)
		{
			// Cancelled after it was taken from the queue.
			if (job.IsFinished)
			{
				return;
			}

			bool repeat = job.Interval > 0 && (job.Priority <= 0 || job.ScheduleCount < job.Priority);
			if (!repeat)
			{
				job.IsFinished = true;
			}

			job.IsRunning = true;
			job.LastRunTime = time;
			job.Run();
			job.IsRunning = false;

			if (repeat && !job.IsFinished)
			{
				++job.ScheduleCount;
				job.ScheduledTime = job.Interval;
				scheduleJob(job, false);
			}
		}

		private static long currentTime()
		{
			return GameContext.GetElapsedNanos() / 1000000L;
		}

		private const long MaxWaitMilliseconds = 100;
	}
}
