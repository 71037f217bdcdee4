using App.Editor.Events;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Waits (Running) until the actor's path follower has finished or its speed has dropped to
	/// zero.
	/// </summary>
	public class ReachedOrZeroSpeed : Node
	{
		public ReachedOrZeroSpeed() : base("ReachedOrZeroSpeed")
		{
		}

		public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			SpotPathState pathState = entity.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
			if (pathState == null || !pathState.isCompleted)
			{
				return NodeResult.Success;
			}
			PositionProvider speed = entity.GetComponent<PositionProvider>(PositionProvider.TypeIndex);
			if (speed == null || speed.provider == null || speed.provider() <= 0f)
			{
				return NodeResult.Success;
			}
			return NodeResult.Running;
		}
	}
}
