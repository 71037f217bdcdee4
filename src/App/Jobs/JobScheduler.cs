/*
 * Runs jobs from a priority queue on a dedicated background thread. Schedule builds a Job the same
 * way JobProcessor.Add does and queues it, while the thread calls validateJobs in a loop until
 * Stop is called. The queue and the job-listener list are each guarded by their own MonitorLock.
 * Node2 is the linked-list node used for job listeners and carries a mark flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Alignments;

namespace App.Jobs
{
	internal class Node2<T>
	{
		public T Value;
		public bool IsMarked;
		public Node2<T> Next;

		public Node2(T value, bool isMarked, Node2<T> next)
		{
			this.Value = value;
			this.IsMarked = isMarked;
			this.Next = next;
		}
	}

	public partial class JobScheduler
	{
		private readonly Thread myThread;
		private Node2<Job> myJobListeners;
		private Node2<Job> myLastJobListener;
		private JobHooks myListener;
		private volatile bool myStopped;
		private readonly PriorityQueue myQueue = new PriorityQueue();
		private readonly MonitorLock myQueueLock = new MonitorLock();
		private readonly MonitorLock myListenerLock = new MonitorLock();
		private HashSet<int> myValidatedSet = new HashSet<int>();

		public JobScheduler(JobHooks listener = null)
		{
			// A background thread does not keep the process alive once all foreground threads have
			// ended.
			myThread = new Thread(threadMethod) {IsBackground = true};

			if (listener != null)
			{
				myListener = listener;
			}
		}

		public void Start()
		{
			myThread.Start();
		}

		public void Stop()
		{
			// Only sets the volatile flag. The loop sees it after the current validateJobs call
			// returns, and Stop does not wait for that to happen.
			myStopped = true;
		}

		public Job Schedule(long time, JobCallback delegateToCall, string jobName, bool repeatable = false, int simultaneity = 0)
		{
			if (string.IsNullOrEmpty(jobName))
			{
				throw new ArgumentNullException("Please, specify job name");
			}

			// A repeatable job uses time as its interval; otherwise the interval is 0.
			return scheduleJob(time, new Job(delegateToCall, jobName, repeatable ? time : 0, simultaneity));
		}

		public void Enqueue(Job job)
		{
			if (job == null)
			{
				return;
			}

			scheduleJob(job, true);
		}

		public void SetListener(JobHooks listener)
		{
			if (listener != null)
			{
				myListener = listener;
			}
		}

		public void ClearQueues()
		{
			// The two locks are taken one after the other, never together, and each is released in
			// its own finally block.
			try
			{
				myListenerLock.Enter();
				myJobListeners = null;
				myLastJobListener = null;
			}
			finally
			{
				myListenerLock.Exit();
			}

			try
			{
				myQueueLock.Enter();
				myQueue.clear();
			}
			finally
			{
				myQueueLock.Exit();
			}
		}

		public int GetCount()
		{
			return myQueue.count();
		}

		private Job scheduleJob(long time, Job job)
		{
			++job.ScheduleCount;
			job.ScheduledTime = time;
			scheduleJob(job, false);
			return job;
		}

		private void threadMethod()
		{
			while (myThread.IsAlive && !myStopped)
			{
				validateJobs();
			}
		}
	}
}
