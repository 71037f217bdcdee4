using System;
using System.Collections.Generic;
using System.Globalization;
using ni.serialization;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// Named values kept in load order, one per name. Read from a JSON object whose keys are the
	/// names: a whole number reads as a long, one with a '.' as a float, anything else as text.
	/// </summary>
	public class VariablesList
	{
		private readonly List<Variable> myVariables = new List<Variable>();

		/// <summary>
		/// A name already in the list gets the new value in its old place.
		/// </summary>
		public void addVariable(Variable variable)
		{
			Variable existing = getVariable(variable.getName());
			if (existing != null)
			{
				existing.setValue(variable.getValue());
			}
			else
			{
				myVariables.Add(variable);
			}
		}

		public Variable getVariable(Str name)
		{
			for (int i = 0; i < myVariables.Count; i++)
			{
				if (myVariables[i].getName() == name)
				{
					return myVariables[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Null when the name is not in the list.
		/// </summary>
		public object getVariableValue(Str name)
		{
			Variable variable = getVariable(name);
			return variable != null ? variable.getValue() : null;
		}

		public List<Variable> getVariablesList()
		{
			return myVariables;
		}

		public void forEach(Action<Variable> action)
		{
			for (int i = 0; i < myVariables.Count; i++)
			{
				action(myVariables[i]);
			}
		}

		public void serialize(JsonSerializer serializer)
		{
			for (int i = 0; i < myVariables.Count; i++)
			{
				serializer.add(myVariables[i].getName().String, myVariables[i].getValue());
			}
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myVariables.Clear();
			List<string> keys = serializer.getKeys();
			for (int i = 0; i < keys.Count; i++)
			{
				addVariable(new Variable(Str.create(keys[i]), parseValue(serializer.getString(keys[i], string.Empty))));
			}
		}

		private static IComparable parseValue(string text)
		{
			if (text.IndexOf('.') == -1)
			{
				long longValue;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue))
				{
					return longValue;
				}
			}
			else
			{
				float floatValue;
				if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
				{
					return floatValue;
				}
			}
			return text;
		}
	}
}
