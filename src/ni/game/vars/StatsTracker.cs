using System.Collections.Generic;
using System.Globalization;
using System.IO;
using App.Cheats;
using App.Jobs;
using ni.serialization;
using ScreenEvents;

namespace ni.game.vars
{
	/// <summary>
	/// Player profiles and each player's stats and options, saved under GameContext.DataPath():
	/// userProfiles.txt ({"current", "nextId", "profiles": [{"name", "id"}]}) and one
	/// profile_&lt;id&gt;.txt per player (a flat object of string values). Values set while no
	/// player is loaded are kept in memory only.
	/// </summary>
	public class StatsTracker
	{
		private const string PROFILES_FILE = "userProfiles.txt";

		private readonly List<string> myProfileNames = new List<string>();
		private readonly List<int> myProfileIds = new List<int>();
		private Dictionary<string, string> myValues = new Dictionary<string, string>();
		private int myNextId = 1;
		private int myLastProfileIndex;
		private int myCurrentProfileIndex = -1;
		private bool myIsAvailable;
		private bool myIsDirty;

		public StatsTracker()
		{
		}

		/// <summary>
		/// Reads the profiles file; a missing file means no profiles yet. Throws when the file
		/// cannot be read.
		/// </summary>
		public void init()
		{
			release();
			string path = filePath(PROFILES_FILE);
			if (File.Exists(path))
			{
				JsonSerializer json = readFile(path);
				JsonSerializer.Array profiles = json.getArray("profiles");
				if (profiles != null)
				{
					for (int i = 0; i < profiles.size(); i++)
					{
						JsonSerializer profile = profiles.getItem(i);
						myProfileNames.Add(profile.getString("name", string.Empty));
						myProfileIds.Add(profile.getInt("id", 0));
					}
				}
				myNextId = json.getInt("nextId", myProfileIds.Count + 1);
				myLastProfileIndex = json.getInt("current", 0);
				if (myLastProfileIndex < 0 || myLastProfileIndex >= myProfileIds.Count)
				{
					myLastProfileIndex = 0;
				}
			}
			myIsAvailable = true;
		}

		/// <summary>
		/// Forgets every loaded profile and value; nothing is saved until init succeeds again or a
		/// profile is added.
		/// </summary>
		public void release()
		{
			myProfileNames.Clear();
			myProfileIds.Clear();
			myValues = new Dictionary<string, string>();
			myNextId = 1;
			myLastProfileIndex = 0;
			myCurrentProfileIndex = -1;
			myIsAvailable = false;
			myIsDirty = false;
		}

		public bool isAvaliable()
		{
			return myIsAvailable;
		}

		public int GetProfileCount()
		{
			return myProfileNames.Count;
		}

		public string GetProfileName(int index)
		{
			return myProfileNames[index];
		}

		/// <summary>
		/// The index of the player that played last, to be loaded on start.
		/// </summary>
		public int getPlayerName()
		{
			return myLastProfileIndex;
		}

		/// <summary>
		/// The current player's name, or an empty string when none is loaded.
		/// </summary>
		public string getUserProfileName()
		{
			return IsUserDataLoaded() ? myProfileNames[myCurrentProfileIndex] : string.Empty;
		}

		public bool IsUserDataLoaded()
		{
			return myCurrentProfileIndex >= 0;
		}

		/// <summary>
		/// Adds a player with empty stats and saves the profiles; returns its index.
		/// </summary>
		public int AddProfile(string name)
		{
			myIsAvailable = true;
			int id = myNextId++;
			myProfileNames.Add(name);
			myProfileIds.Add(id);
			writeFile(profileFile(id), new JsonSerializer());
			writeProfiles();
			return myProfileNames.Count - 1;
		}

		/// <summary>
		/// Saves the current player, loads the given one and announces it with an IntValueEvent
		/// carrying the index. Throws MissingComponentException when that player's file is
		/// missing or unreadable.
		/// </summary>
		public void SetCurrentProfileIndex(int index)
		{
			string path = profileFile(myProfileIds[index]);
			if (!File.Exists(path))
			{
				throw new MissingComponentException("Profile file not found: " + path);
			}
			JsonSerializer json;
			try
			{
				json = readFile(path);
			}
			catch (System.Exception exception)
			{
				throw new MissingComponentException(exception.Message);
			}
			Save(false);
			Dictionary<string, string> values = new Dictionary<string, string>();
			List<string> keys = json.getKeys();
			for (int i = 0; i < keys.Count; i++)
			{
				values[keys[i]] = json.getString(keys[i], string.Empty);
			}
			myValues = values;
			myIsDirty = false;
			myCurrentProfileIndex = index;
			myLastProfileIndex = index;
			writeProfiles();
			GameContext.Events.fireEvent(new IntValueEvent(index));
		}

		/// <summary>
		/// Deletes the player and its file. Removing the current player leaves none loaded.
		/// </summary>
		public void RemoveProfileAt(int index)
		{
			string path = profileFile(myProfileIds[index]);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			myProfileNames.RemoveAt(index);
			myProfileIds.RemoveAt(index);
			if (index == myCurrentProfileIndex)
			{
				myCurrentProfileIndex = -1;
				myValues = new Dictionary<string, string>();
				myIsDirty = false;
			}
			else if (index < myCurrentProfileIndex)
			{
				myCurrentProfileIndex--;
			}
			myLastProfileIndex = myCurrentProfileIndex >= 0 ? myCurrentProfileIndex : 0;
			writeProfiles();
		}

		public int getInt(string key)
		{
			int value;
			int.TryParse(getString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		public void setInt(string key, int value)
		{
			setString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public bool getBool(string key, bool defaultValue = false)
		{
			string value = getString(key);
			if (value == "true")
			{
				return true;
			}
			if (value == "false")
			{
				return false;
			}
			return defaultValue;
		}

		public void setBool(string key, bool value)
		{
			setString(key, value ? "true" : "false");
		}

		/// <summary>
		/// Null for a key never set.
		/// </summary>
		public string getString(string key)
		{
			string value;
			myValues.TryGetValue(key, out value);
			return value;
		}

		public void setString(string key, string value)
		{
			string oldValue;
			if (myValues.TryGetValue(key, out oldValue) && oldValue == value)
			{
				return;
			}
			myValues[key] = value;
			myIsDirty = true;
		}

		/// <summary>
		/// Writes the current player's values when they changed since the last save, or always
		/// with force. Does nothing before the profiles are available.
		/// </summary>
		public void Save(bool force)
		{
			if (!myIsAvailable || !IsUserDataLoaded() || (!myIsDirty && !force))
			{
				return;
			}
			JsonSerializer json = new JsonSerializer();
			foreach (KeyValuePair<string, string> pair in myValues)
			{
				json.add(pair.Key, pair.Value);
			}
			writeFile(profileFile(myProfileIds[myCurrentProfileIndex]), json);
			myIsDirty = false;
		}

		private void writeProfiles()
		{
			JsonSerializer json = new JsonSerializer();
			json.add("current", myLastProfileIndex);
			json.add("nextId", myNextId);
			JsonSerializer.Array profiles = json.addArray("profiles");
			for (int i = 0; i < myProfileNames.Count; i++)
			{
				JsonSerializer profile = profiles.addItem();
				profile.add("name", myProfileNames[i]);
				profile.add("id", myProfileIds[i]);
			}
			writeFile(filePath(PROFILES_FILE), json);
		}

		private static JsonSerializer readFile(string path)
		{
			JsonSerializer json = JsonSerializer.createFromText(File.ReadAllText(path));
			if (json == null)
			{
				throw new InvalidDataException("Cannot read " + path);
			}
			return json;
		}

		private static void writeFile(string path, JsonSerializer json)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, json.serializeWithIndent("\t"));
		}

		private static string profileFile(int id)
		{
			return filePath("profile_" + id.ToString(CultureInfo.InvariantCulture) + ".txt");
		}

		private static string filePath(string name)
		{
			return GameContext.DataPath() + "/" + name;
		}
	}
}
