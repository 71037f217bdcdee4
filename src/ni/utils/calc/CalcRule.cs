using System;
using System.Collections.Generic;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// Keeps a target variable computed from source variables: whenever a source changes,
	/// delegateCalcFunction runs and its result is written to the target.
	/// </summary>
	public class CalcRule
	{
		public delegate IComparable CalcFunction();

		public CalcFunction delegateCalcFunction;

		private readonly Str myName;
		private readonly CalcVarBase myTarget;
		private readonly List<CalcVarBase> mySourceValues = new List<CalcVarBase>();
		private readonly Dictionary<CalcVarBase, ulong> myListenerIds = new Dictionary<CalcVarBase, ulong>();

		public CalcRule(Str name, CalcVarBase target)
		{
			myName = name;
			myTarget = target;
		}

		public Str getName()
		{
			return myName;
		}

		/// <summary>
		/// The live list: callers may remove sources from it, and a removed source stops driving
		/// the rule at its next change.
		/// </summary>
		public List<CalcVarBase> getSourceValues()
		{
			return mySourceValues;
		}

		public void addSourceValue(CalcVarBase source, bool calculateNow)
		{
			mySourceValues.Add(source);
			if (!myListenerIds.ContainsKey(source))
			{
				myListenerIds.Add(source, source.addValueListener(onSourceChanged));
			}
			if (calculateNow)
			{
				calculate();
			}
		}

		public void calculate()
		{
			if (delegateCalcFunction != null)
			{
				myTarget.setValue(delegateCalcFunction());
			}
		}

		/// <summary>
		/// Detaches the rule from all its sources; the target keeps its last value.
		/// </summary>
		public void removeRule()
		{
			foreach (KeyValuePair<CalcVarBase, ulong> pair in myListenerIds)
			{
				pair.Key.removeValueListener(pair.Value);
			}
			myListenerIds.Clear();
			mySourceValues.Clear();
		}

		private void onSourceChanged(CalcVarBase source, IComparable oldValue, IComparable newValue)
		{
			if (!mySourceValues.Contains(source))
			{
				ulong id;
				if (myListenerIds.TryGetValue(source, out id))
				{
					source.removeValueListener(id);
					myListenerIds.Remove(source);
				}
				return;
			}
			calculate();
		}
	}
}
