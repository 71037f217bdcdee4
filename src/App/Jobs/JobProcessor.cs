/*
 * Time-ordered job scheduling for the game loop. Job wraps a callback with its scheduling fields
 * and orders itself by due time, then by creation id. JobProcessor creates jobs, rejects bad
 * requests, and routes scheduling, cancelling and resuming through its two-argument scheduleJob.
 * NamedJobs sits on the primary or secondary ticker and keeps one job per name, replacing the
 * earlier job when a name is reused. Listener additions and removals are recorded as
 * ListenerChange entries rather than applied at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alignments;
using App.Cheats;
using ni.utils.math;
using UnityEngine;

namespace App.Jobs
{
	public class JobMarker
	{
	}

	public class JobException : Exception
	{
		public JobException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class NamedJobs
	{
		private JobProcessor myProcessor;
		private Dictionary<string, Job> myJobs = new Dictionary<string, Job>();

		public NamedJobs(bool secondary)
		{
			if (secondary)
			{
				myProcessor = GameContext.SecondaryTicker;
			}
			else
			{
				myProcessor = GameContext.PrimaryTicker;
			}
		}

		public Job Schedule(int time, JobCallback delegateToCall, string jobName, bool repeatable = false, int simultaneity = 0)
		{
			// Cancelling first keeps a single live job per name, so scheduling the same name twice
			// leaves only the second job queued.
			Cancel(jobName);

			var result = myProcessor.Add(time, delegateToCall, jobName, repeatable, simultaneity);
			myJobs[jobName] = result;

			return result;
		}

		public bool Contains(string jobName)
		{
			// Only Cancel removes an entry, so this stays true after a one-shot job has already
			// run.
			return myJobs.ContainsKey(jobName);
		}

		public void Cancel(string jobName)
		{
			Job job;
			myJobs.TryGetValue(jobName, out job);

			if (job != null)
			{
				myJobs.Remove(jobName);
				myProcessor.Cancel(job);
			}
		}

		public void CancelAll()
		{
			// The keys are copied first because Cancel removes entries from myJobs, and changing a
			// Dictionary while enumerating it throws.
			var names = new List<string>(myJobs.Keys);
			for (int i = 0; i < names.Count; i++)
			{
				Cancel(names[i]);
			}
		}
	}

	public class Job : IComparable
	{
		private JobCallback myDelegate;
		internal string Name;
		/// <summary>
		/// Repeat interval, taken from the scheduling time; 0 marks a one-shot job.
		/// </summary>
		internal long Interval;
		/// <summary>
		/// Holds the simultaneity value given at construction.
		/// </summary>
		internal int Priority;
		internal int ScheduleCount;
		internal long StartTime;
		internal long ScheduledTime;
		internal long DueTime;
		internal long LastRunTime;
		internal bool IsRunning;
		internal bool IsFinished;
		internal Node2<Job> NextJob;

		/// <summary>
		/// Ids come from a static counter, so later jobs get larger ids; CompareTo uses them to
		/// break ties between equal due times.
		/// </summary>
		public int Id = ourJobCount++;

		public Job(JobCallback delegateObject, string name, long repeatableInterval = 0, int simultaneity = 0)
		{
			myDelegate = delegateObject;
			Name = name;
			Interval = repeatableInterval;
			Priority = simultaneity;
		}

		public string GetName()
		{
			return Name;
		}

		public void Run()
		{
			try
			{
				myDelegate();
			}
			catch (Exception e)
			{
				GameContext.Errors.registerException(e, string.Empty);
			}
		}

		public int CompareTo(object a)
		{
			if (this == a)
			{
				return 0;
			}

			var b = (Job) a;

			// An earlier due time sorts first, and equal due times fall back to Id, so two jobs
			// due together keep their creation order.
			if (DueTime < b.DueTime)
			{
				return -1;
			}

			if (DueTime == b.DueTime)
			{
				return Id.CompareTo(b.Id);
			}

			return 1;
		}

		public float GetProgress(long time)
		{
			// Finished jobs, jobs with no positive duration, and jobs whose due time has passed
			// all report 1. Otherwise the result is the elapsed fraction: StartTime 1000, DueTime
			// 3000 and time 1500 give 500 / 2000 = 0.25.
			if (IsFinished || DueTime <= StartTime || DueTime <= time)
			{
				return 1;
			}

			return Mathf.Clamp((time - StartTime) / (float) (DueTime - StartTime), 0, 1);
		}

		private static int ourJobCount = 0;
	}

	public partial class JobProcessor
	{
		private float myNextDueTime;
		private Node2<Job> myFirstJob;
		private Node2<Job> myLastJob;
		private float myTime;
		private bool myIsRealTime;
		private JobHooks myListener;
		/// <summary>
		/// Next due time used when nothing is queued; both the constructor and Clear reset to it.
		/// </summary>
		private float myIdleTime = float.PositiveInfinity;
		private readonly PriorityQueue myQueue = new PriorityQueue();
		private readonly List<ElapsedCallback> myListeners = new List<ElapsedCallback>();
		private readonly List<ListenerChange> myListenerChanges = new List<ListenerChange>();
		private readonly HashSet<int> myActiveIds = new HashSet<int>();

		public JobProcessor(bool isRealTime = false, JobHooks listener = null)
		{
			myIsRealTime = isRealTime;
			myTime = ClickBlocker.getTime(myIsRealTime);
			myNextDueTime = myIdleTime;

			if (listener != null)
			{
				myListener = listener;
			}
		}

		public Job Add(int time, JobCallback delegateToCall, string jobName, bool repeatable = false, int simultaneity = 0)
		{
			if (string.IsNullOrEmpty(jobName))
			{
				throw new ArgumentNullException("Please, specify job name");
			}

			// A repeatable job reuses time as its interval, so 0 would mean repeating with no
			// delay and is rejected. Non-repeatable jobs get interval 0.
			if (repeatable && time == 0)
			{
				throw new NullArgumentException("repeatable job cannot exectute each 0 milliseconds");
			}

			var job = new Job(delegateToCall, jobName, repeatable ? time : 0, simultaneity);
			return scheduleJob(time, job);
		}

		public Job AddRandomDelay(int mean, int deviation, JobCallback delegateToCall, string jobName)
		{
			// The delay is drawn from NIMathUtils.randomNormal with the given mean and deviation
			// and is scheduled as a one-shot job.
			return Add(NIMathUtils.randomNormal(mean, deviation), delegateToCall, jobName, false, 0);
		}

		public void Cancel(Job job)
		{
			if (job == null)
			{
				return;
			}

			// Cancel and Resume both go through the two-argument scheduleJob, passing true to
			// cancel and false to queue the job again.
			scheduleJob(job, true);
		}

		public void SetListener(JobHooks listener)
		{
			if (listener != null)
			{
				myListener = listener;
			}
		}

		public void Clear()
		{
			// Drops every queued job and resets the next due time; listeners and their pending
			// changes are kept.
			myFirstJob = null;
			myLastJob = null;
			myQueue.clear();
			myNextDueTime = myIdleTime;
		}

		public void Resume(Job job)
		{
			if (job == null)
			{
				return;
			}

			// IsFinished is cleared before the job is queued again, so GetProgress no longer
			// returns 1 just because the job had finished.
			job.IsFinished = false;
			scheduleJob(job, false);
		}

		public int GetQueuedCount()
		{
			return myQueue.count();
		}

		public void AddListener(ElapsedCallback listener)
		{
			// Duplicates are checked against both the active list and pending additions. Additions
			// are only queued here, so GetListenerCount leaves them out until they are moved into
			// myListeners.
			if (myListeners.Contains(listener))
			{
				throw new NullArgumentException("Such listener already registered");
			}

			for (int i = 0; i < myListenerChanges.Count; i++)
			{
				var change = myListenerChanges[i];
				if (change.IsAdd && (Delegate) change.Listener == (Delegate) listener)
				{
					throw new NullArgumentException("Such listener already queued to add");
				}
			}

			myListenerChanges.Add(new ListenerChange(true, listener));
		}

		public void RemoveListener(ElapsedCallback listener)
		{
			// Removal is queued without any check, even for a listener that was never added.
			myListenerChanges.Add(new ListenerChange(false, listener));
		}

		public int GetListenerCount()
		{
			return myListeners.Count;
		}

		public List<Job> GetJobs()
		{
			var result = new List<Job>();
			// Walks the queue from its head through next and returns a new list whose membership
			// later queue changes do not alter.
			WorkQueueEntry entry = myQueue.peek();

			while (entry != null)
			{
				result.Add((Job) entry.getValue());
				entry = myQueue.next(entry);
			}

			return result;
		}

		private Job scheduleJob(long time, Job job)
		{
			// Counts how often the job was scheduled and records the requested time before
			// queueing it.
			++job.ScheduleCount;
			job.ScheduledTime = time;
			scheduleJob(job, false);
			return job;
		}

		public long GetTime()
		{
			// Milliseconds of the clock at the last tick: 2.7 seconds gives 2700.
			return Convert.ToInt64(myTime * 1000f);
		}

		private static readonly FrameBudget ourWatcher = new FrameBudget("JobProcessorWatcher");

		private class ListenerChange
		{
			public bool IsAdd;
			public ElapsedCallback Listener;

			public ListenerChange(bool isAdd, ElapsedCallback listener)
			{
				this.IsAdd = isAdd;
				this.Listener = listener;
			}
		}
	}
}
