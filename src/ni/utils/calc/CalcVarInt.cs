using System;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// A calc variable holding a boxed int; floats given to it are rounded.
	/// </summary>
	public class CalcVarInt : CalcVarBase
	{
		public CalcVarInt(Str name, int value, int defaultValue = 0, string range = "")
			: base(name, range)
		{
			myDefaultValue = defaultValue;
			myValue = value;
		}

		protected override IComparable convert(IComparable value)
		{
			if (value is int)
			{
				return value;
			}
			return (int)Math.Round(toFloat(value));
		}

		protected override IComparable add(float delta)
		{
			return asInt() + (int)Math.Round(delta);
		}
	}
}
