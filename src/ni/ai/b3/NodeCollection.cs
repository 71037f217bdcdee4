using System.Collections.Generic;

namespace ni.ai.b3
{
	/// <summary>
	/// A node with child nodes. A child that returns Running is left on the call stack with the
	/// collection under it; the collection records the child's index in its own stack entry.
	/// </summary>
	public abstract class NodeCollection : Node
	{
		protected NodeCollection(string name, params Node[] nodes) : base(name)
		{
			this.myNodes = new List<Node>(nodes);
		}

		/// <summary>
		/// Runs one child under its own stack entry. A finished child is popped again; a running
		/// one stays for the blackboard to resume.
		/// </summary>
		protected NodeResult runChild(Node child, global::App.Editor.Events.Entity entity, Blackboard blackboard)
		{
			blackboard.pushStackEntry(child);
			NodeResult result = child.doJob(entity, blackboard, NodeResult.Running);
			if (result != NodeResult.Running)
			{
				blackboard.popStackEntry(child);
			}
			return result;
		}

		protected List<Node> myNodes;
	}
}
