/*
 * Converts a date string such as "Mon, 15 Jul 2002 11:14:25 -0500" into local time. StringToDate
 * normalises the text step by step: it strips a trailing parenthesised part and a leading weekday,
 * and replaces a zone suffix with GMT while keeping its offset. It then parses one fixed en-US
 * pattern and applies the offset.
 */
using System;
using System.Collections;
using ni.utils.math;

namespace App.Cheats
{
	public class HttpDateParser
	{
		public HttpDateParser() { }

		/// <summary>
		/// Holds US zone abbreviations with their hours from UTC. A name that is not in the table
		/// looks up as null, so that suffix is left in place.
		/// </summary>
		static Hashtable timezones;
		static System.Globalization.CultureInfo MyCultureInfo;
		static HttpDateParser()
		{
			timezones = new Hashtable();
			MyCultureInfo = new System.Globalization.CultureInfo("en-us");
			timezones["EST"] = -5;
			timezones["EDT"] = -4;
			timezones["CST"] = -6;
			timezones["CDT"] = -5;
			timezones["MST"] = -7;
			timezones["MDT"] = -6;
			timezones["PST"] = -8;
			timezones["PDT"] = -7;
		}

		public static System.DateTime StringToDate(string s)
		{
			if (s.EndsWith(")"))	// The (xxx) at the end may confuse the parse method
			{
				int index = s.LastIndexOf("(");
				if (index >= 0)
				{
					s = s.Substring(0, index).Trim();
				}
			}

			int commaPos = s.IndexOf(",");
			// May have form Mon,15 Jul 2002 11:14:25 GMT
			if (commaPos == 3
				&& Char.IsLetter(s, 0)
				&& Char.IsLetter(s, 1)
				&& Char.IsLetter(s, 2))
			{
				s = s.Substring(4).Trim();
			}

			// May have form -0500 or EST or EDT
			int offsetHours = 0;
			int offsetMinutes = 0;
			int lastSpacePos = s.LastIndexOf(' ');
			if (lastSpacePos >= 0)
			{
				string lastPart = s.Substring(lastSpacePos + 1);
				if (lastPart[0] == '+' || lastPart[0] == '-')
				{
					// The sign is inverted so that adding the offset gives UTC: "-0500" adds 5
					// hours, and "+0130" subtracts 1 hour and 30 minutes.
					var coe = (lastPart[0] == '-' ? 1 : -1); 
					offsetHours = NIMathUtils.ParseToInt(lastPart.Substring(1, 2)) * coe;
					offsetMinutes = NIMathUtils.ParseToInt(lastPart.Substring(3, 2)) * coe;
					s = s.Substring(0, lastSpacePos + 1) + "GMT";
				}
				else if (timezones[lastPart] != null)
				{
					// Named zones use the same inversion, so EDT (-4) adds 4 hours.
					offsetHours = -(int)timezones[lastPart];
					s = s.Substring(0, lastSpacePos + 1) + "GMT";
				}
			}

			var parts = s.Split(new char[] { ' ' });
			// pad leading zero for 1-digit day of month
			bool modified = false;
			if (parts.Length >= 1 && parts[0].Length == 1)
			{
				parts[0] = '0' + parts[0];
				modified = true;
			}
			// expand a 2-digit year
			if (parts.Length >= 3 && parts[2].Length == 2)
			{
				// The culture's two-digit-year rule picks the century, so "02" becomes 2002.
				parts[2] = DateTime.ParseExact(parts[2], "yy", MyCultureInfo).Year.ToString();
				modified = true;
			}
			if (modified)
			{
				s = string.Join(" ", parts);
			}

			// Any suffix not replaced above must already read GMT, or ParseExact throws
			// FormatException. The parsed value has unspecified kind, which ToLocalTime treats as
			// UTC.
			DateTime d = DateTime.ParseExact(s, "dd MMM yyyy HH':'mm':'ss 'GMT'", MyCultureInfo);
			d = d.AddHours(offsetHours);
			d = d.AddMinutes(offsetMinutes);
			return d.ToLocalTime();
		}
	}
}
