using App.Editor.Events;
using App.Jobs;
using ni.utils.str;
using Serialization.Values;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Runs the callback stored in the actor's work data under the key (for example the actions a
	/// sent character performs on arrival). Nothing stored means nothing to do.
	/// </summary>
	public class DoActionsFromBlackboard : Node
	{
		public DoActionsFromBlackboard(Str key) : base("DoActionsFromBlackboard")
		{
			this.myKey = key;
		}

		public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			WorkDataComponent data = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
			if (data != null)
			{
				Callback actions = data.data.Get(this.myKey) as Callback;
				if (actions != null)
				{
					actions();
				}
			}
			return NodeResult.Success;
		}

		private Str myKey;
	}
}
