/*
 * Every setting lives as a string in one dictionary that is loaded from the settings file on first
 * access. The typed getters parse that string and fall back to the given default when the key is
 * missing or does not parse. The typed setters format with the invariant culture, so a value
 * written on one machine parses the same way on another. A Set with save false changes only the
 * dictionary; the file is rewritten whole, from the dictionary, by the next Set with save true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using App.Jobs;

namespace App.Cheats
{
	/// <summary>
	/// Persistent key/value settings of the editors, kept in GameContext.DataPath()/editor/settings.txt
	/// as one "key=value" line each. The file is read on first use; a Set with save true writes it.
	/// </summary>
	public static class SettingsStorage
	{
		/// <summary>
		/// Null until the first GetValues call; after that it also holds keys that were set but not
		/// yet saved.
		/// </summary>
		private static Dictionary<string, string> ourValues;

		public static string Get(string key, string defaultValue)
		{
			string value;
			return GetValues().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static int Get(string key, int defaultValue)
		{
			int result;
			// A missing key gives null, which int.TryParse rejects, so the default is returned;
			// "12" gives 12 and "abc" gives the default.
			return int.TryParse(Get(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			bool result;
			// bool.TryParse ignores case, so the "True" and "False" that SetBool writes read back
			// correctly.
			return bool.TryParse(Get(key, null), out result) ? result : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			float result;
			return float.TryParse(Get(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void Set(string key, string value, bool save)
		{
			GetValues()[key] = value;
			if (save)
			{
				Save();
			}
		}

		public static void Set(string key, int value, bool save)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture), save);
		}

		public static void SetBool(string key, bool value, bool save)
		{
			Set(key, value.ToString(), save);
		}

		public static void SetFloat(string key, float value, bool save)
		{
			// The "R" round-trip format makes GetFloat return exactly the float that was stored.
			Set(key, value.ToString("R", CultureInfo.InvariantCulture), save);
		}

		private static Dictionary<string, string> GetValues()
		{
			if (ourValues == null)
			{
				ourValues = new Dictionary<string, string>();
				string path = FilePath();
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path))
					{
						// The split is at the first '=', so "a=b=c" gives key "a" and value "b=c";
						// lines with no '=', or with an empty key, are skipped, and a repeated key
						// keeps its last value.
						int separator = line.IndexOf('=');
						if (separator > 0)
						{
							ourValues[line.Substring(0, separator)] = line.Substring(separator + 1);
						}
					}
				}
			}
			return ourValues;
		}

		private static void Save()
		{
			var lines = new List<string>();
			// Save is reached only through Set, which has already called GetValues, so ourValues
			// is loaded here.
			foreach (KeyValuePair<string, string> pair in ourValues)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}

			string path = FilePath();
			// Creates the editor folder first when it does not exist yet.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}

		private static string FilePath()
		{
			return GameContext.DataPath() + "/editor/settings.txt";
		}
	}
}
