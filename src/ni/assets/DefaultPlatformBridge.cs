using System.Collections.Generic;
using System.Text.RegularExpressions;
using App.Cheats;
using ni.serialization;
using ni.utils.str;

namespace ni.assets
{
	/// <summary>
	/// The desktop platform: texts come from the locale's table, resource
	/// Localization/&lt;locale&gt; under Common (a flat JSON object of KEY: text).
	/// </summary>
	public class DefaultPlatformBridge : IPlatformBridge
	{
		private static readonly Regex myKeyPattern = new Regex("%([^%\\s]+)%");

		private readonly Dictionary<string, string> myTexts = new Dictionary<string, string>();
		private ResourceBucket myResourceContainer;

		public DefaultPlatformBridge()
		{
		}

		/// <summary>
		/// Switches the resource container and reloads the texts; a locale without a table keeps
		/// every key as written.
		/// </summary>
		public void SetLocale(Str locale)
		{
			myResourceContainer = new ResourceBucket(locale);
			myTexts.Clear();
			JsonSerializer table = JsonSerializer.createFromTextFile(Str.create("Localization/" + locale.String), false);
			if (table == null)
			{
				return;
			}
			List<string> keys = table.getKeys();
			for (int i = 0; i < keys.Count; i++)
			{
				myTexts[keys[i]] = table.getString(keys[i], string.Empty);
			}
		}

		public string Localize(string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf('%') < 0)
			{
				return text;
			}
			return myKeyPattern.Replace(text, delegate(Match match)
			{
				string localized;
				return myTexts.TryGetValue(match.Groups[1].Value, out localized) ? localized : match.Value;
			});
		}

		public string Localize(Str text)
		{
			return text == null ? null : Localize(text.String);
		}

		public ResourceBucket getCurrentResourceContainer()
		{
			return myResourceContainer;
		}
	}
}
