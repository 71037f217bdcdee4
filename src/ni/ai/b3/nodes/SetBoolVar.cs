/*
 * Writes the fixed value into the blackboard's bool variable under the name and always succeeds;
 * IfBoolVar and BoolRunningChecker read such variables on later runs.
 */
using ni.utils.str;

namespace ni.ai.b3.nodes
{
	public class SetBoolVar : Node
	{
		public SetBoolVar(Str name, bool value) : base("SetBoolVar")
		{
			this.myVarName = name;
			this.myValue = value;
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			blackboard.setBoolVar(this.myVarName, this.myValue);
			return NodeResult.Success;
		}

		private Str myVarName;

		private bool myValue;
	}
}
