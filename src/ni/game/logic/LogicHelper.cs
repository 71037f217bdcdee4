using Alignments;
using App.Jobs;
using Effects;
using ni.game.based;
using ni.game.based.text;
using ni.game.gameresources;
using ni.manuscript;
using ni.ui;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic
{
	/// <summary>
	/// Progress queries over the player's stats (levels 1..LevelsNumber, then the extra levels),
	/// tutorial permissions, resource icons and small window helpers.
	/// </summary>
	public static class LogicHelper
	{
		/// <summary>
		/// Level property (or logic variable default) holding the time for three stars.
		/// </summary>
		public static readonly Str str_3stars_level_time = Str.create("3stars_level_time");

		private const string CURRENT_HINT_CHECKBOX_STATE = "CURRENT_HINT_CHECKBOX_STATE";

		/// <summary>
		/// Reads the &lt;mode&gt;_COMPLETED_LEVEL_&lt;n&gt; stat; a null mode means the current
		/// gameplay mode.
		/// </summary>
		public static bool isLevelWasCompleted(int levelNum, Str gameplayMode)
		{
			Str mode = gameplayMode ?? GameContext.GetCurrentGameplayMode();
			return GameContext.Stats.getBool(mode + "_COMPLETED_LEVEL_" + levelNum, false);
		}

		/// <summary>
		/// Extra mode starts once every main level is completed, if the game has extra levels.
		/// </summary>
		public static bool isExtraMode()
		{
			if (AppConfig2.GetExtraLevelsNumber() <= 0)
			{
				return false;
			}
			return countCompleted(1, AppConfig2.GetLevelsNumber()) == AppConfig2.GetLevelsNumber();
		}

		/// <summary>
		/// Completed levels among the main levels, or among the extra levels in extra mode.
		/// </summary>
		public static int getPassedLevelsCount()
		{
			int levelsNumber = AppConfig2.GetLevelsNumber();
			if (isExtraMode())
			{
				return countCompleted(levelsNumber + 1, levelsNumber + AppConfig2.GetExtraLevelsNumber());
			}
			return countCompleted(1, levelsNumber);
		}

		/// <summary>
		/// The lowest level not yet completed; one past the last level when all are completed.
		/// </summary>
		public static int getFirstNotPassedLevel()
		{
			int total = getTotalLevelsNumber();
			for (int levelNum = 1; levelNum <= total; levelNum++)
			{
				if (!isLevelWasCompleted(levelNum, null))
				{
					return levelNum;
				}
			}
			return total + 1;
		}

		/// <summary>
		/// The level the map's play button starts: the first not completed one, or the last level
		/// once all are completed.
		/// </summary>
		public static int getLevelToPlay()
		{
			int total = getTotalLevelsNumber();
			int levelNum = getFirstNotPassedLevel();
			if (levelNum > total)
			{
				levelNum = total;
			}
			return levelNum < 1 ? 1 : levelNum;
		}

		/// <summary>
		/// Tutorial scripts may run only while the player's hints option is on.
		/// </summary>
		public static void setTutorialsPermissions()
		{
			bool showHints = GameContext.Stats.getBool(CURRENT_HINT_CHECKBOX_STATE, AppConfig2.IsShowHints());
			ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, showHints);
		}

		/// <summary>
		/// The data model's icon of the resource, or the name itself for anything else.
		/// </summary>
		public static Str getIconName(Str resName)
		{
			GameResource resource = GameContext.BootManager().getGameDataModel().getResource(resName);
			return resource != null ? resource.getIcon() : resName;
		}

		/// <summary>
		/// The resource's second icon, falling back to getIconName.
		/// </summary>
		public static Str getIcon2Name(Str resName)
		{
			GameResource resource = GameContext.BootManager().getGameDataModel().getResource(resName);
			if (resource != null && !Str.isNullOrEmpty(resource.getIcon2()))
			{
				return resource.getIcon2();
			}
			return getIconName(resName);
		}

		/// <summary>
		/// Lights every object of a window that was built while the tutorial darkens the scene.
		/// </summary>
		public static void removeDarkenFromWindow(UIWindowBaseObject window)
		{
			window.forEachChildren<BaseObject>(delegate(BaseObject child)
			{
				TextObjectTMP text = child as TextObjectTMP;
				if (text != null)
				{
					text.darkenText(false);
				}
				else
				{
					ni.game.tutorial.TutorialManager.setDarkenHSBA(child.getEntity(), false);
				}
				return true;
			}, true);
		}

		/// <summary>
		/// Takes the tween out of the tween manager and destroys it; null is ignored.
		/// </summary>
		public static void destroyTween(Tween tween)
		{
			if (tween == null)
			{
				return;
			}
			TweenManager.Remove(tween);
			tween.destroy(false);
		}

		private static int getTotalLevelsNumber()
		{
			return AppConfig2.GetLevelsNumber() + AppConfig2.GetExtraLevelsNumber();
		}

		private static int countCompleted(int firstLevel, int lastLevel)
		{
			int count = 0;
			for (int levelNum = firstLevel; levelNum <= lastLevel; levelNum++)
			{
				if (isLevelWasCompleted(levelNum, null))
				{
					count++;
				}
			}
			return count;
		}
	}
}
