namespace ni.ai.b3
{
	/// <summary>
	/// A behaviour tree node. Trees are shared by every actor, so a node keeps its per-actor
	/// state in the blackboard's stack entry, never in its own fields.
	/// </summary>
	public abstract class Node
	{
		protected Node(string name)
		{
			this.myName = name;
		}

		public string getName()
		{
			return this.myName;
		}

		/// <summary>
		/// childResult is Running on a fresh call or when the node itself is resumed; otherwise it
		/// is the result of the child that has just finished.
		/// </summary>
		public abstract NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running);

		private string myName;
	}
}
