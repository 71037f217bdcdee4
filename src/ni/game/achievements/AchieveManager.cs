using System.Collections.Generic;
using System.Globalization;
using App.Jobs;
using ni.game.gameresources.events;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

namespace ni.game.achievements
{
	/// <summary>
	/// The achievements of Config/&lt;name&gt; ({"achieves": [{id, name, description, icon, var,
	/// value}]}). An achievement with a var counts that logic variable's increases while listening
	/// and completes at value; each player's progress is kept in GameContext.Stats under
	/// &lt;name&gt;_&lt;id&gt;_COMPLETED and &lt;name&gt;_&lt;id&gt;_COUNTER.
	/// </summary>
	public static class AchieveManager
	{
		private static readonly List<Achieve> myAchieves = new List<Achieve>();
		private static readonly Dictionary<string, Achieve> myAchievesById = new Dictionary<string, Achieve>();
		private static readonly Queue<Achieve> myShowQueue = new Queue<Achieve>();
		private static readonly List<CalcVarBase> myListenedVars = new List<CalcVarBase>();
		private static readonly List<ulong> myListenerIds = new List<ulong>();
		private static bool myIsListening;

		/// <summary>
		/// Replaces the loaded achievements; throws when the config file is missing.
		/// </summary>
		public static void loadConfig(string name)
		{
			stopListen();
			myAchieves.Clear();
			myAchievesById.Clear();
			myShowQueue.Clear();
			JsonSerializer config = JsonSerializer.createFromTextFile(Str.create("Config/" + name));
			JsonSerializer.Array items = config.getArray("achieves");
			if (items == null)
			{
				return;
			}
			for (int i = 0; i < items.size(); i++)
			{
				Achieve achieve = new Achieve(items.getItem(i));
				myAchieves.Add(achieve);
				myAchievesById[achieve.getId()] = achieve;
			}
		}

		/// <summary>
		/// Sets every achievement to the current player's stored progress.
		/// </summary>
		public static void reset(string name)
		{
			stopListen();
			myShowQueue.Clear();
			for (int i = 0; i < myAchieves.Count; i++)
			{
				Achieve achieve = myAchieves[i];
				achieve.setCompleted(GameContext.Stats.getBool(statsKey(name, achieve, "_COMPLETED"), false));
				float counter;
				float.TryParse(GameContext.Stats.getString(statsKey(name, achieve, "_COUNTER")), NumberStyles.Float, CultureInfo.InvariantCulture, out counter);
				achieve.setCounter(counter);
			}
		}

		/// <summary>
		/// Writes the progress into the player's stats; saving the stats to disk is the caller's.
		/// </summary>
		public static void save(string name)
		{
			for (int i = 0; i < myAchieves.Count; i++)
			{
				Achieve achieve = myAchieves[i];
				GameContext.Stats.setBool(statsKey(name, achieve, "_COMPLETED"), achieve.getCompleted());
				if (achieve.getVarName() != null)
				{
					GameContext.Stats.setString(statsKey(name, achieve, "_COUNTER"), achieve.getCounter().ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Starts counting. A variable's value at this moment counts as gained (a level's start
		/// values are taken off beforehand by reduceAchieveCounter), then every increase counts.
		/// </summary>
		public static void startListen()
		{
			if (myIsListening)
			{
				return;
			}
			myIsListening = true;
			for (int i = 0; i < myAchieves.Count; i++)
			{
				Achieve achieve = myAchieves[i];
				if (achieve.getCompleted() || achieve.getVarName() == null)
				{
					continue;
				}
				CalcVarBase variable = GameContext.GameLogic.tryGetVariable(achieve.getVarName());
				if (variable == null)
				{
					continue;
				}
				addToCounter(achieve, TypeConvert.asFloat(variable.getValue()));
				if (achieve.getCompleted())
				{
					continue;
				}
				myListenerIds.Add(variable.addValueListener((calcVar, oldValue, newValue) =>
				{
					addToCounter(achieve, TypeConvert.asFloat(newValue) - TypeConvert.asFloat(oldValue));
				}));
				myListenedVars.Add(variable);
			}
		}

		public static void stopListen()
		{
			for (int i = 0; i < myListenedVars.Count; i++)
			{
				myListenedVars[i].removeValueListener(myListenerIds[i]);
			}
			myListenedVars.Clear();
			myListenerIds.Clear();
			myIsListening = false;
		}

		/// <summary>
		/// Takes a level's start value of the variable off the counters of the achievements that
		/// count it, since it is not gained by the player.
		/// </summary>
		public static void reduceAchieveCounter(Str varName, object value)
		{
			for (int i = 0; i < myAchieves.Count; i++)
			{
				Achieve achieve = myAchieves[i];
				if (!achieve.getCompleted() && achieve.getVarName() == varName)
				{
					achieve.setCounter(achieve.getCounter() - TypeConvert.asFloat(value));
				}
			}
		}

		/// <summary>
		/// A newly completed achievement is queued for the found window, which is asked to show it.
		/// </summary>
		public static void setAchieveCompleted(string id, bool completed)
		{
			Achieve achieve = getAchieve(id);
			if (achieve == null || achieve.getCompleted() == completed)
			{
				return;
			}
			achieve.setCompleted(completed);
			if (completed)
			{
				myShowQueue.Enqueue(achieve);
				GameContext.Events.fireEvent(new ActionEvent("showAchieveWindow"));
			}
		}

		public static Achieve getAchieve(string id)
		{
			Achieve achieve;
			myAchievesById.TryGetValue(id, out achieve);
			return achieve;
		}

		public static int getAchievesCount()
		{
			return myAchieves.Count;
		}

		public static int getCompletedAchievesCount()
		{
			int count = 0;
			for (int i = 0; i < myAchieves.Count; i++)
			{
				if (myAchieves[i].getCompleted())
				{
					count++;
				}
			}
			return count;
		}

		public static bool isShowQueueEmpty()
		{
			return myShowQueue.Count == 0;
		}

		/// <summary>
		/// Takes the next achievement off the show queue.
		/// </summary>
		public static Achieve getAchieveToShow()
		{
			return myShowQueue.Dequeue();
		}

		private static void addToCounter(Achieve achieve, float gain)
		{
			if (gain <= 0f || achieve.getCompleted())
			{
				return;
			}
			achieve.setCounter(achieve.getCounter() + gain);
			if (achieve.isCounterReached())
			{
				setAchieveCompleted(achieve.getId(), true);
			}
		}

		private static string statsKey(string name, Achieve achieve, string suffix)
		{
			return name + "_" + achieve.getId() + suffix;
		}
	}
}
