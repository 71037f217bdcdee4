/*
 * Stores its value as a boxed float: convert passes a float through unchanged and sends anything
 * else through toFloat, so an int 3 becomes 3f and the text "2.5" becomes 2.5f.
 */
using System;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// A calc variable holding a boxed float.
	/// </summary>
	public class CalcVarFloat : CalcVarBase
	{
		public CalcVarFloat(Str name, float value, float defaultValue = 0f, string range = "")
			: base(name, range)
		{
			myDefaultValue = defaultValue;
			myValue = value;
		}

		protected override IComparable convert(IComparable value)
		{
			if (value is float)
			{
				return value;
			}
			return toFloat(value);
		}

		protected override IComparable add(float delta)
		{
			return asFloat() + delta;
		}
	}
}
