using App.Editor.Events;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Succeeds once the actor has arrived: its path follower has finished (isCompleted cleared),
	/// or the follower's arrival condition holds, which ends the following there.
	/// </summary>
	public class IfAtPlace : Node
	{
		public IfAtPlace() : base("IfAtPlace")
		{
		}

		public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			SpotPathState pathState = entity.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
			if (pathState == null)
			{
				return NodeResult.Failure;
			}
			if (!pathState.isCompleted)
			{
				return NodeResult.Success;
			}
			if (pathState.startSpot != null && pathState.startSpot())
			{
				pathState.isCompleted = false;
				return NodeResult.Success;
			}
			return NodeResult.Failure;
		}
	}
}
