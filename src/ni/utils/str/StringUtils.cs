using System;
using System.Globalization;
using System.Text;
using Alignments;
using App.Jobs;
using ni.game.logic;
using ni.utils.math;
using UnityEngine;

namespace ni.utils.str
{
	public static class StringUtils
	{
		/// <summary>
		/// With digit grouping on in the app config, thousands are split by the localized grouping
		/// symbol: 1234567 with " " gives "1 234 567".
		/// </summary>
		public static string formatInt(int value)
		{
			if (!AppConfig2.IsUseDigitGrouping())
			{
				return value.ToString(CultureInfo.InvariantCulture);
			}

			string symbol = GameContext.Platform.Localize(SystemStrings.str_digitGroupingSymbolKey);
			string digits = Math.Abs((long) value).ToString(CultureInfo.InvariantCulture);
			StringBuilder result = new StringBuilder();
			if (value < 0)
			{
				result.Append('-');
			}
			for (int i = 0; i < digits.Length; i++)
			{
				if (i > 0 && (digits.Length - i) % 3 == 0)
				{
					result.Append(symbol);
				}
				result.Append(digits[i]);
			}
			return result.ToString();
		}

		/// <summary>
		/// A game variable's value shown as a whole number: 2.7 shows as "2".
		/// </summary>
		public static string formatAsInt(object value)
		{
			return formatInt(TypeConvert.asInt(value));
		}

		/// <summary>
		/// The localization key of a name: "house" gives "%house%".
		/// </summary>
		public static string asLocalizationKey(string name)
		{
			return "%" + name + "%";
		}

		/// <summary>
		/// Minutes and seconds: 125000 gives "2:05".
		/// </summary>
		public static string millisecondsToTimeString(int milliseconds)
		{
			int seconds = milliseconds / 1000;
			return (seconds / 60).ToString(CultureInfo.InvariantCulture) + ":" +
				(seconds % 60).ToString("00", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Index of the first upper-case letter at or after startIndex, or -1.
		/// </summary>
		public static int indexOfCapitalLetter(string text, int startIndex)
		{
			for (int i = startIndex; i < text.Length; i++)
			{
				if (char.IsUpper(text[i]))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'; alpha is 1 when not given.
		/// </summary>
		public static Color fromHex(string code)
		{
			string hex = code.StartsWith("#") ? code.Substring(1) : code;
			if (hex.Length != 6 && hex.Length != 8)
			{
				throw new FormatException("not a hex colour: " + code);
			}
			float r = hexByte(hex, 0);
			float g = hexByte(hex, 2);
			float b = hexByte(hex, 4);
			float a = hex.Length == 8 ? hexByte(hex, 6) : 1f;
			return new Color(r, g, b, a);
		}

		/// <summary>
		/// Four numbers separated by commas, semicolons or spaces, such as "0,0,64,32".
		/// </summary>
		public static Vector4 stringToVector4(string text)
		{
			string[] parts = text.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 4)
			{
				throw new FormatException("not four numbers: " + text);
			}
			return new Vector4(NIMathUtils.ParseToFloat(parts[0]), NIMathUtils.ParseToFloat(parts[1]),
				NIMathUtils.ParseToFloat(parts[2]), NIMathUtils.ParseToFloat(parts[3]));
		}

		private static float hexByte(string hex, int index)
		{
			return int.Parse(hex.Substring(index, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture) / 255f;
		}
	}
}
