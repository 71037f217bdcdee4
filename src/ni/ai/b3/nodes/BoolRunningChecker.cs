using ni.game.logic;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Running while the blackboard's IsRunningToWork is set (the work queue has just switched
	/// the actor to its run-to-work tree, so the old tree stops here), Success otherwise.
	/// </summary>
	public class BoolRunningChecker : Node
	{
		public BoolRunningChecker() : base("BoolRunningChecker")
		{
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			return blackboard.getBoolVar(SystemStrings.str_IsRunningToWork) ? NodeResult.Running : NodeResult.Success;
		}
	}
}
