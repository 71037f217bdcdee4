using App.Editor.Events;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Succeeds when the job the worker is running to has been cancelled, so it must go back to
	/// its base.
	/// </summary>
	public class IfReturnToBase : Node
	{
		public IfReturnToBase() : base("IfReturnToBase")
		{
		}

		public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			WorkComponent work = entity.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
			if (work != null && work.workCanceled)
			{
				return NodeResult.Success;
			}
			return NodeResult.Failure;
		}
	}
}
