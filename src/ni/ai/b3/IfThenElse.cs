/*
 * Runs a condition node, then the then-node on Success or the else-node otherwise, resuming across
 * ticks through its own blackboard stack entry. It reports Success whenever it finishes, whatever
 * the chosen branch returned.
 */
using UnityEngine;
using ni.utils.debug;

namespace ni.ai.b3
{
	public class IfThenElse : NodeCollection
	{
		public IfThenElse(Node aCondition, Node aThen, Node anElse, Node result) : base("IfThenElse")
		{
			this.myCondition = aCondition;
			this.myThen = aThen;
			this.myElse = anElse;
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult=NodeResult.Running)
		{
			Blackboard.StackEntry currentNode = blackboard.getCurrentNode();
			// Resumed after the then or else branch finished: the branch result is ignored and the
			// node succeeds.
			if (childResult != NodeResult.Running && currentNode.myNode != this.myCondition)
			{
				return NodeResult.Success;
			}
			if (currentNode.myNode == null)
			{
				blackboard.pushStackEntry(this.myCondition);
				childResult = this.myCondition.doJob(entity, blackboard, NodeResult.Running);
				// Written to this node's own entry, held in currentNode, so a later resume knows
				// the condition was the running child.
				currentNode.myNode = this.myCondition;
				if (childResult == NodeResult.Running)
				{
					return NodeResult.Running;
				}
				blackboard.popStackEntry(this.myCondition);
			}
			// Here childResult is the condition's result, either just computed or passed in on
			// resume.
			if (currentNode.myNode != null)
			{
				if (childResult == NodeResult.Success)
				{
					blackboard.pushStackEntry(this.myThen);
					childResult = this.myThen.doJob(entity, blackboard, NodeResult.Running);
					if (childResult == NodeResult.Running)
					{
						currentNode.myNode = this.myThen;
						return NodeResult.Running;
					}
					blackboard.popStackEntry(this.myThen);
				}
				else
				{
					blackboard.pushStackEntry(this.myElse);
					childResult = this.myElse.doJob(entity, blackboard, NodeResult.Running);
					if (childResult == NodeResult.Running)
					{
						currentNode.myNode = this.myElse;
						return NodeResult.Running;
					}
					blackboard.popStackEntry(this.myElse);
				}
			}
			return NodeResult.Success;
		}

		private Node myCondition;

		private Node myThen;

		private Node myElse;
	}
}
