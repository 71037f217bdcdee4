namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Runs its child and succeeds whatever the child's result, once the child has finished.
	/// </summary>
	public class AlwaysSuccess : NodeCollection
	{
		public AlwaysSuccess(Node node) : base("AlwaysSuccess", node)
		{
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			// Resumed after the child finished.
			if (childResult != NodeResult.Running)
			{
				return NodeResult.Success;
			}
			if (this.runChild(this.myNodes[0], entity, blackboard) == NodeResult.Running)
			{
				return NodeResult.Running;
			}
			return NodeResult.Success;
		}
	}
}
