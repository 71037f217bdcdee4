using System;
using System.Globalization;
using ni.utils.str;

namespace ni.utils.math
{
	/// <summary>
	/// Converts the boxed values of game variables (int, long, float, double, bool, string or
	/// Str). Null is 0, true is 1, text is parsed; a fraction is cut off on the way to int.
	/// </summary>
	public static class TypeConvert
	{
		public static int asInt(object value)
		{
			if (value is int)
			{
				return (int) value;
			}
			return (int) asDouble(value);
		}

		public static float asFloat(object value)
		{
			if (value is float)
			{
				return (float) value;
			}
			return (float) asDouble(value);
		}

		private static double asDouble(object value)
		{
			if (value == null)
			{
				return 0;
			}
			if (value is bool)
			{
				return (bool) value ? 1 : 0;
			}
			if (value is string || value is Str)
			{
				return double.Parse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}
	}
}
