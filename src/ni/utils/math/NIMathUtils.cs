using System;
using System.Globalization;

namespace ni.utils.math
{
	/// <summary>
	/// Number helpers. Parsing is culture independent ("1.5" everywhere); the random helpers draw
	/// from UnityEngine.Random.
	/// </summary>
	public static class NIMathUtils
	{
		/// <summary>
		/// Tolerance of equal, notEqual and notZero.
		/// </summary>
		public const float Epsilon = 0.00001f;

		public static bool equal(float a, float b)
		{
			return Math.Abs(a - b) < Epsilon;
		}

		public static bool notEqual(float a, float b)
		{
			return !equal(a, b);
		}

		public static bool notZero(float value)
		{
			return Math.Abs(value) >= Epsilon;
		}

		/// <summary>
		/// A whole number from min up to but not including max, as UnityEngine.Random.Range gives
		/// it.
		/// </summary>
		public static int randomNormal(int min, int max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// A float from 0 to 1.
		/// </summary>
		public static float rndFloat()
		{
			return UnityEngine.Random.value;
		}

		/// <summary>
		/// A non-negative whole number.
		/// </summary>
		public static int rndInt()
		{
			return UnityEngine.Random.Range(0, int.MaxValue);
		}

		/// <summary>
		/// Rounds half away from zero: roundXdigits(0.456f, 2) is 0.46.
		/// </summary>
		public static float roundXdigits(float value, int digits)
		{
			return (float) Math.Round((double) value, digits, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Drops everything after the second decimal: 1.239 gives 1.23, -1.239 gives -1.23.
		/// </summary>
		public static float truncate2digits(float value)
		{
			return (float) (Math.Truncate((double) value * 100) / 100);
		}

		/// <summary>
		/// Throws FormatException for text that is not a whole number.
		/// </summary>
		public static int ParseToInt(string text)
		{
			return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Throws FormatException for text that is not a number.
		/// </summary>
		public static float ParseToFloat(string text)
		{
			return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The TryParse overloads leave 0 (false) in value when the text does not parse.
		/// </summary>
		public static bool TryParse(string text, out int value)
		{
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		public static bool TryParse(string text, out long value)
		{
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		public static bool TryParse(string text, out float value)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// "true" and "false" in any case.
		/// </summary>
		public static bool TryParse(string text, out bool value)
		{
			return bool.TryParse(text, out value);
		}
	}
}
