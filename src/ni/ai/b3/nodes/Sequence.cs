namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Runs its children in order; the first failing child fails the sequence, and it succeeds
	/// when every child has succeeded. A running child is resumed on a later think.
	/// </summary>
	public class Sequence : NodeCollection
	{
		public Sequence(string name, params Node[] nodes) : base(name, nodes)
		{
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			Blackboard.StackEntry entry = blackboard.getCurrentNode();
			int index = 0;
			// Resumed after the child at IntValue finished.
			if (childResult != NodeResult.Running)
			{
				if (childResult != NodeResult.Success)
				{
					return NodeResult.Failure;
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
				if (result != NodeResult.Success)
				{
					return NodeResult.Failure;
				}
			}
			return NodeResult.Success;
		}
	}
}
