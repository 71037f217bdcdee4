namespace ni.ai.b3.nodes
{
	/// <summary>
	/// A tree that does nothing: an actor switched to it stays still until another tree is set.
	/// </summary>
	public class EmptyNode : Node
	{
		public EmptyNode() : base("EmptyNode")
		{
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			return NodeResult.Success;
		}
	}
}
