/*
 * A leaf node that does nothing and reports Success on every call, whatever child result it is
 * given.
 */
using UnityEngine;
using ni.utils.debug;

namespace ni.ai.b3
{
	public class IdleNode : Node
	{
		public IdleNode() : base("IdleNode")
		{
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult=NodeResult.Running)
		{
			return NodeResult.Success;
		}
	}
}
