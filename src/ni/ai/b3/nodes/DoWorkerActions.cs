using App.Editor.Events;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// After the work: runs the job's work-completed feature for the worker's role on the
	/// worker, then frees the worker, out of base, for the next job.
	/// </summary>
	public class DoWorkerActions : Node
	{
		public DoWorkerActions() : base("DoWorkerActions")
		{
		}

		public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			FeatureCallbacks callbacks = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			if (callbacks == null || callbacks.descriptor == null)
			{
				return NodeResult.Failure;
			}
			Str role = callbacks.descriptor.getRole();
			WorkComponent work = entity.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
			if (work != null && work.workRequest != null && work.workRequest.myIsActorWorkFeature)
			{
				FeatureBase feature = work.workRequest.myActorWorkFeature.getWorkCompletedWorkerFeature(role);
				if (feature != null)
				{
					feature.doActions(entity);
				}
			}
			UnitWorkQueue.freeWorker(role, entity);
			return NodeResult.Success;
		}
	}
}
