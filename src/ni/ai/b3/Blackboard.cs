/*
 * Holds per-entity behavior tree state: the root node, a stack of entries for nodes still running,
 * typed variables and an optional signal callback. Each think call either resumes the stack from
 * its top, feeding each finished node's result to the entry below it, or, when the stack starts
 * empty, pushes the root and runs it from scratch. Composite nodes push and pop entries for their
 * children through pushStackEntry and popStackEntry and read their own entry through
 * getCurrentNode. setRootTask and reset only mark the stack for clearing, which happens at the
 * start of the next _think.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.utils.debug;
using ni.utils.str;

namespace ni.ai.b3
{
	public class Blackboard
	{
		public Blackboard(global::App.Editor.Events.Entity entity, IEnvironment environment = null)
		{
			this.myEntity = entity;
			this.myEnvironment = environment;
		}

		public void setSignalDelegate(Blackboard.SignalDelegate signalDelegate)
		{
			this.mySignalDelegate = signalDelegate;
		}

		/// <summary>
		/// Does nothing when no delegate has been set.
		/// </summary>
		public void fireSignal(string signal)
		{
			if (this.mySignalDelegate != null)
			{
				this.mySignalDelegate(signal);
			}
		}

		public Node getRootTask()
		{
			return this.myRootTask;
		}

		/// <summary>
		/// Replacing the root marks the current run invalid, so a _think in progress stops resuming
		/// entries, and the stack is cleared on the next _think.
		/// </summary>
		public void setRootTask(Node rootTask)
		{
			Guard.NullArgument(rootTask, "rootTask");
			this.myWillReset = true;
			this.myRootTask = rootTask;
			this.myRootTaskValid = false;
		}

		/// <summary>
		/// The new entry also becomes current, so a child calling getCurrentNode inside its doJob
		/// sees its own entry.
		/// </summary>
		public void pushStackEntry(Node node)
		{
			Blackboard.StackEntry stackEntry = new Blackboard.StackEntry();
			stackEntry.node = node;
			this.myCallStack.Push(stackEntry);
			this.myCurrentStackEntry = stackEntry;
		}

		/// <summary>
		/// Pops the top entry and makes the one below it current, or null when the stack is empty.
		/// </summary>
		public Blackboard.StackEntry popStackEntry(Node node)
		{
			Blackboard.StackEntry result = this.myCallStack.Pop();
			if (this.myCallStack.Count > 0)
			{
				this.myCurrentStackEntry = this.myCallStack.Peek();
			}
			else
			{
				this.myCurrentStackEntry = null;
			}
			return result;
		}

		public Blackboard.StackEntry getCurrentNode()
		{
			return this.myCurrentStackEntry;
		}

		public NodeResult think()
		{
			// Set before running so that a setRootTask call during this tick can clear it; if the
			// root changed, the stack left by the old tree is dropped at once.
			this.myRootTaskValid = true;
			Node node = this.myRootTask;
			NodeResult result = this._think();
			if (node != this.myRootTask)
			{
				this.myCallStack.Clear();
			}
			return result;
		}

		public NodeResult _think()
		{
			if (this.myWillReset)
			{
				this.myCallStack.Clear();
				this.myWillReset = false;
			}
			NodeResult nodeResult = NodeResult.Running;
			// Records whether this tick resumes entries left Running by an earlier tick.
			bool flag = this.myCallStack.Count > 0;
			while (this.myCallStack.Count > 0 && this.myRootTaskValid)
			{
				this.myCurrentStackEntry = this.myCallStack.Peek();
				// The first resumed entry gets Running; each later one gets the result of the
				// child entry just popped above it.
				nodeResult = this.myCurrentStackEntry.node.doJob(this.myEntity, this, nodeResult);
				if (nodeResult == NodeResult.Running)
				{
					return NodeResult.Running;
				}
				this.myCallStack.Pop();
				if (this.myCallStack.Count > 0)
				{
					this.myCurrentStackEntry = this.myCallStack.Peek();
				}
				else
				{
					this.myCurrentStackEntry = null;
				}
			}
			// After a resume the tick reports Running even if the whole stack finished: a root
			// resumed with Success is popped, the stack is empty, yet Running is returned, and the
			// root restarts fresh on the next tick.
			if (flag)
			{
				return NodeResult.Running;
			}
			this.pushStackEntry(this.myRootTask);
			NodeResult nodeResult2 = this.myRootTask.doJob(this.myEntity, this, NodeResult.Running);
			// If setRootTask ran inside the root's doJob, the entry stays on the stack and think
			// clears it.
			if (nodeResult2 != NodeResult.Running && this.myRootTaskValid)
			{
				this.popStackEntry(this.myRootTask);
			}
			return nodeResult2;
		}

		public global::App.Cheats.EntityBase getEntity()
		{
			return this.myEntity;
		}

		public IEnvironment getEnvironment()
		{
			return this.myEnvironment;
		}

		/// <summary>
		/// Keeps the root task; variables are cleared now and the call stack on the next _think.
		/// </summary>
		public virtual void reset()
		{
			this.myWillReset = true;
			this.myBoolVariables.Clear();
			this.myFloatsVariables.Clear();
			this.myStringsVariables.Clear();
		}

		/// <summary>
		/// Booleans are stored as set membership, so false is absence and an unset name reads as
		/// false.
		/// </summary>
		public void setBoolVar(Str name, bool value)
		{
			if (value)
			{
				this.myBoolVariables.Add(name);
			}
			else
			{
				this.myBoolVariables.Remove(name);
			}
		}

		public bool getBoolVar(Str name)
		{
			return this.myBoolVariables.Contains(name);
		}

		public void setFloatVar(Str name, float value)
		{
			this.myFloatsVariables[name] = value;
		}

		/// <summary>
		/// Returns 0 for a name that was never set.
		/// </summary>
		public float getFloatVar(Str name)
		{
			float result;
			this.myFloatsVariables.TryGetValue(name, out result);
			return result;
		}

		public void setStringVar(Str name, string value)
		{
			this.myStringsVariables[name] = value;
		}

		/// <summary>
		/// Returns null for a name that was never set.
		/// </summary>
		public string getStringVar(Str name)
		{
			string result;
			this.myStringsVariables.TryGetValue(name, out result);
			return result;
		}

		private HashSet<Str> myBoolVariables = new HashSet<Str>();

		private Dictionary<Str, float> myFloatsVariables = new Dictionary<Str, float>();

		private Dictionary<Str, string> myStringsVariables = new Dictionary<Str, string>();
		
		private global::App.Editor.Events.Entity myEntity;
		
		private IEnvironment myEnvironment;
		
		private Node myRootTask;
		
		private Blackboard.SignalDelegate mySignalDelegate;
		
		private Stack<Blackboard.StackEntry> myCallStack = new Stack<Blackboard.StackEntry>();
		
		private Blackboard.StackEntry myCurrentStackEntry;
		
		private bool myRootTaskValid = true;
		
		private bool myWillReset;

		/// <summary>
		/// One frame of the call stack; node is the node it belongs to, and composites keep their
		/// progress between ticks in the other fields, for example IfThenElse stores its running
		/// child in myNode.
		/// </summary>
		public class StackEntry
		{
			public StackEntry()
			{
			}

			public List<Node> myNodes;
			
			public int IntValue;
			
			public float myFloat;
			
			public Node myNode;
			
			public Node node;
		}

		public delegate void SignalDelegate(string signal);
	}
}
