namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Tries its children in order until one succeeds; it fails only when every child has
	/// failed. A running child is resumed on a later think.
	/// </summary>
	public class Selector : NodeCollection
	{
		public Selector(string name, params Node[] nodes) : base(name, nodes)
		{
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			Blackboard.StackEntry entry = blackboard.getCurrentNode();
			int index = 0;
			// Resumed after the child at IntValue finished.
			if (childResult != NodeResult.Running)
			{
				if (childResult == NodeResult.Success)
				{
					return NodeResult.Success;
				}
				index = entry.IntValue + 1;
			}
			for (; index < this.myNodes.Count; index++)
			{
				entry.IntValue = index;
				NodeResult result = this.runChild(this.myNodes[index], entity, blackboard);
				if (result == NodeResult.Running)
				{
					return NodeResult.Running;
				}
				if (result == NodeResult.Success)
				{
					return NodeResult.Success;
				}
			}
			return NodeResult.Failure;
		}
	}
}
