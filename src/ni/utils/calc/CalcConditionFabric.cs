/*
 * Builds a tree of trigger conditions from serialized data: create picks a Comparison or a Group
 * by op, and a Group's unSerialize calls create again for each item, so groups can nest to any
 * depth. A Comparison resolves its variable name through the LogicManager on load and compares
 * that variable's current value, as a float, with a stored value. startListen and stopListen
 * attach and detach change listeners on the compared variables; a Group only forwards both calls
 * to its children. A Comparison listens only once its variable is resolved, so unSerialize must
 * run before startListen.
 */
using System;
using System.Collections.Generic;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// Builds trigger conditions by "op". A comparison ("==", "!=", "&gt;", "&gt;=", "&lt;",
	/// "&lt;=") reads "var", a variable name, and "value", a number. A group ("and", "or") reads
	/// "conditions", an array of conditions in the same form.
	/// </summary>
	public static class CalcConditionFabric
	{
		public static ICalcCondition create(LogicManager logicManager, string op)
		{
			// The match is exact and case-sensitive; an empty op from a Group item without "op"
			// also reaches the throw.
			switch (op)
			{
				case "==":
				case "!=":
				case ">":
				case ">=":
				case "<":
				case "<=":
					return new Comparison(logicManager, op);
				case "and":
				case "or":
					return new Group(logicManager, op);
				default:
					throw new ArgumentException("Unknown condition op \"" + op + "\"");
			}
		}

		private class Comparison : ICalcCondition
		{
			private readonly LogicManager myLogicManager;
			private readonly string myOp;
			private CalcVarBase myCalcVar;
			private IComparable myValue;
			/// <summary>
			/// The id handed out by addValueListener; it is valid only while myIsListening is true.
			/// </summary>
			private ulong myListenerId;
			private bool myIsListening;

			public Comparison(LogicManager logicManager, string op)
			{
				myLogicManager = logicManager;
				myOp = op;
			}

			/// <summary>
			/// Does nothing when the variable could not be found on load.
			/// </summary>
			public void startListen(DelegateVarChanged onChanged)
			{
				// The flag stops a second call from adding a second listener, which would fire
				// onChanged twice per change.
				if (myCalcVar == null || myIsListening)
				{
					return;
				}
				// The old and new values are dropped; the callback gets this comparison, so a
				// group's listener learns which child changed.
				myListenerId = myCalcVar.addValueListener((calcVar, oldValue, newValue) => onChanged(this));
				myIsListening = true;
			}

			public void stopListen()
			{
				if (myIsListening)
				{
					myCalcVar.removeValueListener(myListenerId);
					myIsListening = false;
				}
			}

			public bool check()
			{
				if (myCalcVar == null)
				{
					return false;
				}
				// Both sides become floats: an int variable holding 5 against a stored 5 gives 5f
				// == 5f, a string "3" reads as 3f, and a null value reads as 0f.
				float current = myCalcVar.asFloat();
				float target = CalcVarBase.toFloat(myValue);
				switch (myOp)
				{
					case "==": return current == target;
					case "!=": return current != target;
					case ">": return current > target;
					case ">=": return current >= target;
					case "<": return current < target;
					// create admits only six comparison ops, so the default here is "<=".
					default: return current <= target;
				}
			}

			public string getOp()
			{
				return myOp;
			}

			public IComparable getValue()
			{
				return myValue;
			}

			public CalcVarBase getCalcVar()
			{
				return myCalcVar;
			}

			public ICalcCondition getSubCondition(int index)
			{
				// Any index other than 0 gives null.
				return index == 0 ? this : null;
			}

			public void serialize(JsonSerializer serializer)
			{
				serializer.add("op", myOp);
				// A comparison whose variable failed to resolve still writes its op and value,
				// because value is read before the lookup can throw.
				if (myCalcVar != null)
				{
					serializer.add("var", myCalcVar.getName());
				}
				if (myValue != null)
				{
					serializer.add("value", myValue);
				}
			}

			/// <summary>
			/// Throws LogicManager.VariableNotFoundException for an unknown variable.
			/// </summary>
			public void unSerialize(JsonSerializer serializer)
			{
				myValue = (IComparable)serializer.getValue("value");
				myCalcVar = myLogicManager.getVariable(serializer.getStr("var"));
			}
		}

		private class Group : ICalcCondition
		{
			private readonly LogicManager myLogicManager;
			private readonly string myOp;
			private readonly List<ICalcCondition> myConditions = new List<ICalcCondition>();

			public Group(LogicManager logicManager, string op)
			{
				myLogicManager = logicManager;
				myOp = op;
			}

			/// <summary>
			/// onChanged receives the sub-condition whose variable changed.
			/// </summary>
			public void startListen(DelegateVarChanged onChanged)
			{
				for (int i = 0; i < myConditions.Count; i++)
				{
					myConditions[i].startListen(onChanged);
				}
			}

			public void stopListen()
			{
				for (int i = 0; i < myConditions.Count; i++)
				{
					myConditions[i].stopListen();
				}
			}

			public bool check()
			{
				// Returns on the first child that breaks the rule: for "and", the first false
				// gives false; for "or", the first true gives true. For "or" over [false, true],
				// index 1 returns true. An empty group gives true for "and" and false for "or".
				bool isAnd = myOp == "and";
				for (int i = 0; i < myConditions.Count; i++)
				{
					if (myConditions[i].check() != isAnd)
					{
						return !isAnd;
					}
				}
				return isAnd;
			}

			public string getOp()
			{
				return myOp;
			}

			public IComparable getValue()
			{
				return null;
			}

			public CalcVarBase getCalcVar()
			{
				return null;
			}

			public ICalcCondition getSubCondition(int index)
			{
				return index >= 0 && index < myConditions.Count ? myConditions[index] : null;
			}

			public void serialize(JsonSerializer serializer)
			{
				serializer.add("op", myOp);
				// Children are written in list order, each into its own array item, and are read
				// back in the same order.
				JsonSerializer.Array conditions = serializer.addArray("conditions");
				for (int i = 0; i < myConditions.Count; i++)
				{
					myConditions[i].serialize(conditions.addItem());
				}
			}

			/// <summary>
			/// Each sub-condition is kept before its fields are read, so one with an unknown
			/// variable is still listed.
			/// </summary>
			public void unSerialize(JsonSerializer serializer)
			{
				// Clearing first makes a reload replace the children instead of adding to them.
				myConditions.Clear();
				JsonSerializer.Array conditions = serializer.getArray("conditions");
				// A missing array leaves the group empty.
				if (conditions == null)
				{
					return;
				}
				for (int i = 0; i < conditions.size(); i++)
				{
					JsonSerializer item = conditions.getItem(i);
					// An unknown or missing op throws ArgumentException and stops the load; items
					// read before it stay in the list.
					ICalcCondition condition = create(myLogicManager, item.getString("op", string.Empty));
					myConditions.Add(condition);
					condition.unSerialize(item);
				}
			}
		}
	}
}
