using ni.utils.str;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Succeeds while the blackboard's bool variable is set, fails otherwise.
	/// </summary>
	public class IfBoolVar : Node
	{
		public IfBoolVar(Str name) : base("IfBoolVar")
		{
			this.myVarName = name;
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			return blackboard.getBoolVar(this.myVarName) ? NodeResult.Success : NodeResult.Failure;
		}

		private Str myVarName;
	}
}
