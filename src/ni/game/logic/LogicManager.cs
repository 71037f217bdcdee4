using System;
using System.Collections.Generic;
using ni.utils.calc;
using ni.utils.str;

namespace ni.game.logic
{
	/// <summary>
	/// The game's named variables (GameContext.GameLogic / GameplayLogic), each with a tag that
	/// groups them, e.g. "resource" or "clearAfterLevelLoading".
	/// </summary>
	public class LogicManager
	{
		private readonly Dictionary<Str, CalcVarBase> myVariablesByName = new Dictionary<Str, CalcVarBase>();
		private readonly List<CalcVarBase> myVariables = new List<CalcVarBase>();

		/// <summary>
		/// Thrown when a variable is asked for by a name that was never added.
		/// </summary>
		public class VariableNotFoundException : Exception
		{
			public readonly Str myVarName;

			public VariableNotFoundException(Str varName)
				: base("Variable not found: " + varName)
			{
				myVarName = varName;
			}
		}

		/// <summary>
		/// The value is also the default that setDefaultValue returns to.
		/// </summary>
		public CalcVarBase addVariableInt(Str name, Str tag, int value, string range = "")
		{
			return addVariable(new CalcVarInt(name, value, value, range), tag);
		}

		public CalcVarBase addVariableFloat(Str name, Str tag, float value, string range = "")
		{
			return addVariable(new CalcVarFloat(name, value, value, range), tag);
		}

		/// <summary>
		/// A variable added again under the same name replaces the earlier one.
		/// </summary>
		private CalcVarBase addVariable(CalcVarBase variable, Str tag)
		{
			variable.setTag(tag);
			CalcVarBase previous;
			if (myVariablesByName.TryGetValue(variable.getName(), out previous))
			{
				myVariables[myVariables.IndexOf(previous)] = variable;
				myVariablesByName[variable.getName()] = variable;
			}
			else
			{
				myVariables.Add(variable);
				myVariablesByName.Add(variable.getName(), variable);
			}
			return variable;
		}

		public CalcVarBase getVariable(Str name)
		{
			CalcVarBase variable = tryGetVariable(name);
			if (variable == null)
			{
				throw new VariableNotFoundException(name);
			}
			return variable;
		}

		/// <summary>
		/// Null when there is no variable of that name.
		/// </summary>
		public CalcVarBase tryGetVariable(Str name)
		{
			CalcVarBase variable;
			if (name != null && myVariablesByName.TryGetValue(name, out variable))
			{
				return variable;
			}
			return null;
		}

		public IComparable getVariableValue(Str name)
		{
			return getVariable(name).getValue();
		}

		public int getVariableValueAsInt(Str name)
		{
			return getVariable(name).asInt();
		}

		public void setVariableValue(Str name, IComparable value)
		{
			getVariable(name).setValue(value);
		}

		public IComparable getVariableDefaultValue(Str name)
		{
			return getVariable(name).getDefaultValue();
		}

		/// <summary>
		/// A copy of the list, in the order the variables were added.
		/// </summary>
		public List<CalcVarBase> getVariables()
		{
			return new List<CalcVarBase>(myVariables);
		}

		public List<CalcVarBase> getVariables(Str tag)
		{
			List<CalcVarBase> result = new List<CalcVarBase>();
			for (int i = 0; i < myVariables.Count; i++)
			{
				if (myVariables[i].getTag() == tag)
				{
					result.Add(myVariables[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// A rule that recomputes target whenever one of the sources changes; the caller sets its
		/// delegateCalcFunction.
		/// </summary>
		public CalcRule addRule(Str name, CalcVarBase[] sources, CalcVarBase target)
		{
			CalcRule rule = new CalcRule(name, target);
			for (int i = 0; i < sources.Length; i++)
			{
				rule.addSourceValue(sources[i], false);
			}
			return rule;
		}
	}
}
