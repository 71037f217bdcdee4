using App.Cheats;
using App.Jobs;
using ni.game.logic.workqueue;

namespace App.Editor.Events
{
	/// <summary>
	/// A worker's current job: the work request it runs to, the base it came from, and how the
	/// job went.
	/// </summary>
	public class WorkComponent : IComponent
	{
		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(WorkComponent)).GetIndex();

		public AddEntityToQueueEvent workRequest;

		public WorkerBaseFeature workerBase;

		public FeatureCallbacks targetCallbacks;

		/// <summary>
		/// Set when the worker reached the work place.
		/// </summary>
		public bool arrived;

		/// <summary>
		/// Set when the job was cancelled while the worker ran to it.
		/// </summary>
		public bool workCanceled;

		/// <summary>
		/// When set, the job's result is not paid at the base.
		/// </summary>
		public bool myIsSkipped;

		/// <summary>
		/// The worker's work speed factor; work time is multiplied by it.
		/// </summary>
		public FloatGetter myJobSpeed = defaultJobSpeed;

		private static float defaultJobSpeed()
		{
			return 1f;
		}

		/// <summary>
		/// Back at the base: the job is over.
		/// </summary>
		public void returnToBase_workerArrived()
		{
			workRequest = null;
			targetCallbacks = null;
			arrived = false;
			workCanceled = false;
			myIsSkipped = false;
		}

		public override void Reset()
		{
			returnToBase_workerArrived();
			workerBase = null;
			myJobSpeed = defaultJobSpeed;
		}
	}
}
