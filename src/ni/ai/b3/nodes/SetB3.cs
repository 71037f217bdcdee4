using ni.utils.str;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Switches the actor to the tree registered under the key. The tree is looked up when the
	/// node runs, so it may be registered after this node is built.
	/// </summary>
	public class SetB3 : Node
	{
		public SetB3(ILookupTable lookupTable, Str key) : base("SetB3")
		{
			this.myLookupTable = lookupTable;
			this.myKey = key;
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			Node tree = this.myLookupTable.get(this.myKey);
			if (tree == null)
			{
				return NodeResult.Failure;
			}
			blackboard.setRootTask(tree);
			return NodeResult.Success;
		}

		private ILookupTable myLookupTable;

		private Str myKey;
	}
}
