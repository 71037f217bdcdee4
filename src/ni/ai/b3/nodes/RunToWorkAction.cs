using App.Editor.Events;
using ni.game.logic.workqueue;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Offers the worker to the work queue of its role. On acceptance the queue has already
	/// loaded the path and switched the worker to the run-to-work tree; the node then succeeds.
	/// </summary>
	public class RunToWorkAction : Node
	{
		public RunToWorkAction() : base("RunToWorkAction")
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
			if (!UnitWorkQueue.canGetWork(role, entity) || !UnitWorkQueue.acceptWork(role, entity))
			{
				return NodeResult.Failure;
			}
			// A cancel of an earlier job must not send the worker home from the new one.
			WorkComponent work = entity.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
			if (work != null)
			{
				work.workCanceled = false;
			}
			return NodeResult.Success;
		}
	}
}
