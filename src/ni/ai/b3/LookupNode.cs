/*
 * Delegates to a node fetched from an ILookupTable by key on every run, reporting Failure when the
 * key finds no node.
 */
using UnityEngine;
using ni.utils.str;
using ni.utils.debug;

namespace ni.ai.b3
{
	public class LookupNode : Node
	{
		public LookupNode(ILookupTable lookupTable, Str key) : base("LookupNode")
		{
			this.myLookupTable = lookupTable;
			this.myKey = key;
		}

		public override NodeResult doJob(global::App.Editor.Events.Entity entity, Blackboard blackboard, NodeResult childResult=NodeResult.Running)
		{
			Node node = this.myLookupTable.get(this.myKey);
			if (node != null)
			{
				// The found node gets no stack entry of its own and always starts with Running.
				return node.doJob(entity, blackboard, NodeResult.Running);
			}
			return NodeResult.Failure;
		}
		
		private ILookupTable myLookupTable;
		
		private Str myKey;
	}
}
