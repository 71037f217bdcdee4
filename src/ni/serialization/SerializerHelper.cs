using System;
using System.Globalization;
using UnityEngine;

namespace ni.serialization
{
	/// <summary>
	/// Text forms of values that JSON has no type for: a KeyCode by its name, a Color as
	/// "RRGGBBAA" hex.
	/// </summary>
	public static class SerializerHelper
	{
		public static string stringFromKeyCode(KeyCode keyCode)
		{
			return keyCode.ToString();
		}

		/// <summary>
		/// An empty or unknown name gives KeyCode.None.
		/// </summary>
		public static KeyCode keyCodeFromString(string text)
		{
			KeyCode keyCode;
			if (string.IsNullOrEmpty(text) || !Enum.TryParse(text, true, out keyCode))
			{
				return KeyCode.None;
			}
			return keyCode;
		}

		public static string stringFromColor(Color color)
		{
			return toHex(color.r) + toHex(color.g) + toHex(color.b) + toHex(color.a);
		}

		/// <summary>
		/// Text that is not eight hex digits gives Color.clear.
		/// </summary>
		public static Color colorFromString(string text)
		{
			uint value;
			if (text == null || text.Length != 8 ||
				!uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
			{
				return Color.clear;
			}
			return new Color(fromHex(value >> 24), fromHex(value >> 16), fromHex(value >> 8), fromHex(value));
		}

		private static string toHex(float channel)
		{
			return ((int) Math.Round(Math.Min(Math.Max(channel, 0f), 1f) * 255f)).ToString("X2");
		}

		private static float fromHex(uint value)
		{
			return (value & 0xFF) / 255f;
		}
	}
}
