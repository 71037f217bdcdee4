/*
 * Drives the main menu the way a player would: each test goes to the main menu through the shared
 * GameFixture, clicks controls by object name, advances frames, then checks the text dump from
 * Screen(), the values in GameContext.Stats and the profile files under GameContext.DataPath().
 * Every click is followed by Frames so that the window it opens or closes is finished before
 * anything is read. Tests in the "Game" collection share one fixture, so profiles, options and
 * achievements that one test changes are still there for the next test. For that reason, most
 * tests either return to the main menu or read counts at run time instead of fixing them.
 */
using System.IO;
using App.Cheats;
using App.Jobs;
using egypt.ui;
using ni.core;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.utils.str;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The main menu and the windows it opens: players, options, authors, achievements, exit.
	/// </summary>
	[Collection("Game")]
	public class MenuTests
	{
		/// <summary>
		/// Frames to wait after a click that opens or closes a window before the screen is read.
		/// </summary>
		private const int OpenFrames = 40;

		private readonly GameFixture myGame;

		public MenuTests(GameFixture game)
		{
			myGame = game;
		}

		/// <summary>
		/// The newest scene first: an unloaded menu may linger in its old scene for a frame.
		/// </summary>
		private static T Find<T>() where T : Component
		{
			// Scenes are walked from the last one loaded back to the first, and
			// GetComponentInChildren(true) also returns inactive objects; the first match wins,
			// and null means no loaded scene has the component.
			for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
			{
				foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
				{
					T found = root.GetComponentInChildren<T>(true);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		private static bool IsEnabled(string buttonName)
		{
			// Looks the button up under the MainMenuWindow, so this needs a loaded main menu;
			// otherwise Find returns null and the call throws.
			return Find<MainMenuWindow>().getChildByName<NIButtonMesh>(buttonName).isEnabled();
		}

		/// <summary>
		/// Expects the create-player window to be open already: it focuses the name box, types the
		/// name, and waits two frames so the text reaches the box before OK accepts it.
		/// </summary>
		private void CreatePlayer(string name)
		{
			myGame.Click("NameEditBox");
			EngineLoop.SetInputString(name);
			myGame.Frames(2);
			myGame.Click("OkButton");
			myGame.Frames(OpenFrames);
		}

		[Fact]
		public void AModeButtonSetsTheModeLocksTheModeButtonsAndGoesOn()
		{
			myGame.GoToMainMenu();
			// The map opens at once: no briefing comics are left waiting when the test ends.
			GameContext.Stats.setBool("MAP_COMICS_PLAYED", true);
			// The menu's name label must match the current profile from Stats.
			Assert.Contains("UserName: \"" + GameContext.Stats.getUserProfileName() + "\"", myGame.Screen());

			myGame.Click("ExpertModeButton");
			// Only one frame passes, so the asserts below see the menu right after the click,
			// before the map replaces it.
			myGame.Frames(1);

			Assert.Equal("expert", GameContext.Stats.getString("gameplayMode"));
			Assert.Equal("expert", GameContext.GetCurrentGameplayMode().String);
			Assert.False(IsEnabled("NewbieModeButton"));
			Assert.False(IsEnabled("ExpertModeButton"));
			Assert.False(IsEnabled("RelaxModeButton"));
			Assert.True(IsEnabled("OptionsButton"));
			Assert.Equal("GOTO_MAP_FROM_LOBBY", GameContext.Stats.getString("LAST_MAP_ENTER_ACTION"));
			// Lets the map finish opening so that no pending scene load spills into the next test.
			myGame.Frames(150);
		}

		[Fact]
		public void MenuButtonsWaitForAPlayerThenGreetHim()
		{
			myGame.GoToMainMenu();
			// Removing every profile makes GOTO_MENU rebuild the menu with no player, which opens
			// the create-player window.
			while (GameContext.Stats.GetProfileCount() > 0)
			{
				GameContext.Stats.RemoveProfileAt(0);
			}
			GameContext.Events.fireEvent(new ActionEvent("GOTO_MENU"));
			myGame.Frames(120);

			Assert.Contains("window Data/Windows/createPlayerWindow", myGame.Screen());
			// Without a player these buttons stay disabled; creating one enables them.
			Assert.False(IsEnabled("OptionsButton"));
			Assert.False(IsEnabled("ExitButton"));

			CreatePlayer("Nia");

			Assert.True(IsEnabled("OptionsButton"));
			Assert.True(IsEnabled("NewbieModeButton"));
			string screen = myGame.Screen();
			Assert.Contains("UserName: \"Nia\"", screen);
			Assert.Contains("Text: \"Hello, Nia!\"", screen);
			// The greeting goes after five seconds.
			myGame.Frames(320);
			Assert.DoesNotContain("Hello, Nia!", myGame.Screen());
		}

		[Fact]
		public void ExitAsksFirstAndNoKeepsTheGame()
		{
			myGame.GoToMainMenu();

			myGame.Click("ExitButton");
			myGame.Frames(OpenFrames);
			string screen = myGame.Screen();
			Assert.StartsWith("window Data/Windows/confirmationWindow", screen);
			Assert.Contains("FirstText: \"Exit the game?\"", screen);
			Assert.Contains("Text: \"Yes\"", screen);
			Assert.Contains("Text: \"No\"", screen);

			myGame.Click("CancelButton");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/mainMenuStandard\n", myGame.Screen());

			// Yes quits, which the editor (the Player) leaves running: only the question closes.
			myGame.Click("ExitButton");
			myGame.Frames(OpenFrames);
			myGame.Click("ActionButton");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/mainMenuStandard\n", myGame.Screen());
		}

		[Fact]
		public void ChangePlayerCreatesSelectsAndDeletesPlayers()
		{
			myGame.GoToMainMenu();
			string first = GameContext.Stats.GetProfileName(0);
			int count = GameContext.Stats.GetProfileCount();
			// Counts IntValueEvent firings; creating Bea and then switching back to Player0 must
			// give exactly two.
			int changes = 0;
			ni.events.IListenerHolder listener = GameContext.Events.registerListener<ScreenEvents.IntValueEvent>(evt => changes++);

			myGame.Click("ChangePlayerButton");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/changePlayerWindow", myGame.Screen());
			myGame.Click("NewPlayerButton");
			myGame.Frames(OpenFrames);
			CreatePlayer("Bea");

			Assert.Equal(count + 1, GameContext.Stats.GetProfileCount());
			Assert.Equal("Bea", GameContext.Stats.getUserProfileName());
			Assert.Contains("Text: \"Bea\"", myGame.Screen());
			// Creating a player writes the profile list to disk.
			Assert.True(File.Exists(GameContext.DataPath() + "/userProfiles.txt"));

			// Player0 is the profile that was current before the test, stored in first.
			myGame.Click("Player0");
			myGame.Frames(2);
			myGame.Click("OkButton");
			myGame.Frames(OpenFrames);
			Assert.Equal(first, GameContext.Stats.getUserProfileName());
			Assert.Contains("UserName: \"" + first + "\"", myGame.Screen());
			Assert.Equal(2, changes);
			// The boot manager's player change handlers ran: achievements and science counters.
			Assert.Equal(3, AchieveManager.getAchievesCount());
			Assert.NotNull(GameContext.GameLogic.tryGetVariable(Str.create("global.science0.explore.counter")));

			myGame.Click("ChangePlayerButton");
			myGame.Frames(OpenFrames);
			// New profiles are added at the end, so Bea sits at index count.
			myGame.Click("Player" + count);
			myGame.Frames(2);
			myGame.Click("DeleteButton");
			myGame.Frames(OpenFrames);
			Assert.Contains("FirstText: \"Delete this player?\"", myGame.Screen());
			// ActionButton is the confirmation's Yes; only after it is the profile removed.
			myGame.Click("ActionButton");
			myGame.Frames(OpenFrames);

			Assert.Equal(count, GameContext.Stats.GetProfileCount());
			Assert.Equal(first, GameContext.Stats.getUserProfileName());
			Assert.DoesNotContain("Bea", myGame.Screen());
			listener.unlisten();
			myGame.Click("BackButton");
			myGame.Frames(OpenFrames);
		}

		[Fact]
		public void AProfileIsSavedAndReadBackByStatsTracker()
		{
			myGame.GoToMainMenu();
			// getPlayerName gives the current profile's index here, which ProfileId turns into its
			// file id.
			int index = GameContext.Stats.getPlayerName();
			// Keys of a level the game does not have, so no other job reads them.
			GameContext.Stats.setInt("newbie_BEST_TIME_LEVEL_99", 95);
			GameContext.Stats.setBool("newbie_COMPLETED_LEVEL_99", true);
			GameContext.Stats.Save(false);

			// Read again from GameContext.DataPath() as the start does.
			GameContext.Stats.init();
			// After init no user data is loaded; tryToChangePlayer must load it again from disk
			// before any stats can be read back.
			Assert.False(GameContext.Stats.IsUserDataLoaded());
			BaseBootManager.tryToChangePlayer(GameContext.Stats.getPlayerName());

			Assert.Equal(index, GameContext.Stats.getPlayerName());
			Assert.Equal(95, GameContext.Stats.getInt("newbie_BEST_TIME_LEVEL_99"));
			Assert.True(GameContext.Stats.getBool("newbie_COMPLETED_LEVEL_99", false));
			// Values are stored as JSON strings in the profile file, so 95 appears as "95".
			Assert.Contains("\"newbie_BEST_TIME_LEVEL_99\": \"95\"", File.ReadAllText(GameContext.DataPath() + "/profile_" + ProfileId(index) + ".txt"));
		}

		private static string ProfileId(int index)
		{
			// Reads the profile list from disk and returns the "id" of the entry at index (0 if it
			// has none); profile files are named profile_<id>.txt.
			ni.serialization.JsonSerializer profiles = ni.serialization.JsonSerializer.createFromText(File.ReadAllText(GameContext.DataPath() + "/userProfiles.txt"));
			return profiles.getArray("profiles").getItem(index).getInt("id", 0).ToString();
		}

		[Fact]
		public void UnreadableProfilesAreReportedThenAPlayerIsAskedFor()
		{
			myGame.GoToMainMenu();
			// Stats is released before the list file is replaced with text that is not valid JSON,
			// so the menu reload has to read the broken file.
			GameContext.Stats.release();
			File.WriteAllText(GameContext.DataPath() + "/userProfiles.txt", "{not json");
			GameContext.Events.fireEvent(new ActionEvent("GOTO_MENU"));
			myGame.Frames(120);

			string screen = myGame.Screen();
			Assert.StartsWith("window Data/Windows/infoWindow", screen);
			Assert.Contains("infoText: \"The player profiles cannot be read.\"", screen);

			myGame.Click("OK_button");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/createPlayerWindow", myGame.Screen());
			CreatePlayer("Ola");
			Assert.Equal("Ola", GameContext.Stats.getUserProfileName());
			// Once the unreadable list is reported, the new player is the only profile.
			Assert.Equal(1, GameContext.Stats.GetProfileCount());
		}

		[Fact]
		public void AProfileThatCannotBeLoadedIsReportedAndDropped()
		{
			myGame.GoToMainMenu();
			string current = GameContext.Stats.getUserProfileName();
			myGame.Click("ChangePlayerButton");
			myGame.Frames(OpenFrames);
			myGame.Click("NewPlayerButton");
			myGame.Frames(OpenFrames);
			CreatePlayer("Lost");
			// Lost was just created, so it is the last profile and its index is the old count.
			int lost = GameContext.Stats.getPlayerName();
			string lostFile = GameContext.DataPath() + "/profile_" + ProfileId(lost) + ".txt";
			myGame.Click("Player0");
			myGame.Frames(2);
			myGame.Click("OkButton");
			myGame.Frames(OpenFrames);
			// The file is deleted only after switching away from Lost, so the failure happens when
			// Lost is loaded again, not while it is current.
			File.Delete(lostFile);

			myGame.Click("ChangePlayerButton");
			myGame.Frames(OpenFrames);
			myGame.Click("Player" + lost);
			myGame.Frames(2);
			myGame.Click("OkButton");
			myGame.Frames(OpenFrames);

			string screen = myGame.Screen();
			Assert.StartsWith("window Data/Windows/infoWindow", screen);
			Assert.Contains("infoText: \"The profile of Lost cannot be read.\"", screen);
			// The profile count falling to Lost's own index shows that exactly the last profile,
			// Lost, was dropped.
			Assert.Equal(lost, GameContext.Stats.GetProfileCount());

			myGame.Click("OK_button");
			myGame.Frames(OpenFrames);
			// After the report, the first profile becomes the current player.
			Assert.Equal(GameContext.Stats.GetProfileName(0), GameContext.Stats.getUserProfileName());
			Assert.StartsWith("window Data/Windows/mainMenuStandard\n", myGame.Screen());
		}

		[Fact]
		public void OptionsCheckboxesSetThePlayersOptions()
		{
			myGame.GoToMainMenu();
			myGame.Click("OptionsButton");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/options", myGame.Screen());
			// The defaults of true apply only when a key is missing; the asserts then compare
			// against whatever state the earlier tests left.
			bool music = GameContext.Stats.getBool("MUSIC_CHECKBOX_STATE", true);
			bool cursor = GameContext.Stats.getBool("CUSTOM_CURSOR_CHECKBOX_STATE", true);
			bool hints = GameContext.Stats.getBool("CURRENT_HINT_CHECKBOX_STATE", true);
			bool fullScreen = Screen.fullScreen;

			string[] checkboxes = { "MusicCheckbox", "SoundCheckbox", "CustomCursorCheckbox", "HintsCheckbox", "FullscreenCheckbox" };
			// One click on each checkbox turns its option over.
			foreach (string name in checkboxes)
			{
				myGame.Click(name);
				myGame.Frames(10);
			}

			Assert.Equal(!music, GameContext.Stats.getBool("MUSIC_CHECKBOX_STATE", music));
			// Sound is expected to be on before the test, so one click leaves it off.
			Assert.False(GameContext.Stats.getBool("SOUND_CHECKBOX_STATE", true));
			Assert.Equal(!cursor, GameContext.Stats.getBool("CUSTOM_CURSOR_CHECKBOX_STATE", cursor));
			Assert.Equal(!hints, GameContext.Stats.getBool("CURRENT_HINT_CHECKBOX_STATE", hints));
			// The hints checkbox also sets whether tutorial scripts run.
			Assert.Equal(!hints, ni.ui.OptionsWindow.lastTutorialScriptsState);
			Assert.Equal(!fullScreen, Screen.fullScreen);
			// Without sound nothing plays.
			Assert.Null(GameContext.SceneRouter.playSound("button_click"));
			// Kept in the player's profile.
			Assert.Contains("\"SOUND_CHECKBOX_STATE\": \"false\"", File.ReadAllText(GameContext.DataPath() + "/profile_" + ProfileId(GameContext.Stats.getPlayerName()) + ".txt"));

			// A second click gives each option back.
			foreach (string name in checkboxes)
			{
				myGame.Click(name);
				myGame.Frames(10);
			}
			Assert.Equal(music, GameContext.Stats.getBool("MUSIC_CHECKBOX_STATE", !music));
			Assert.True(GameContext.Stats.getBool("SOUND_CHECKBOX_STATE", false));
			Assert.Equal(hints, GameContext.Stats.getBool("CURRENT_HINT_CHECKBOX_STATE", !hints));
			Assert.Equal(fullScreen, Screen.fullScreen);

			myGame.Click("BackButton");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/mainMenuStandard\n", myGame.Screen());
		}

		[Fact]
		public void AuthorsListEveryCreditAndScroll()
		{
			myGame.GoToMainMenu();
			myGame.Click("AuthorsButton");
			myGame.Frames(OpenFrames);

			string screen = myGame.Screen();
			Assert.StartsWith("window Data/Windows/authors", screen);
			foreach (string credit in new[] { "Game design", "Programming", "Art", "Music and sound", "Testing", "Thanks for playing!" })
			{
				Assert.Contains("lineText: \"" + credit + "\"", screen);
			}
			// The credits move inside the slide area's Content child; its y growing over 120
			// frames shows that they scroll.
			Transform content = Find<NISlideArea>().transform.Find("Content");
			float start = content.localPosition.y;
			myGame.Frames(120);
			Assert.True(content.localPosition.y > start);

			myGame.Click("BackButton");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/mainMenuStandard\n", myGame.Screen());
		}

		[Fact]
		public void AchievementsListShowsEachAchievementAndTheCollectedCount()
		{
			myGame.GoToMainMenu();
			// A completed trigger with action achieveCompleted and parameter achieve1 marks that
			// achievement as earned before the window opens.
			GameContext.Events.fireEvent(new TriggerCompletedEvent("achieveCompleted", "achieve1"));

			myGame.Click("AchievesButton");
			myGame.Frames(OpenFrames);

			string screen = myGame.Screen();
			Assert.StartsWith("window Data/Windows/achieves", screen);
			// The collected count is read from the manager, because other tests in the collection
			// may already have earned achievements.
			Assert.Contains("CollectedText: \"Collected: " + AchieveManager.getCompletedAchievesCount() + "/3\"", screen);
			Assert.Contains("achieveName: \"First pharaoh task\"", screen);
			Assert.Contains("achieveName: \"Treasurer\"", screen);
			Assert.Contains("achieveDesc: \"Gather 100 food.\"", screen);
			// One checkbox per achievement; the second one is achieve1, earned above.
			NICheckboxMesh[] checkboxes = Find<AchievesWindow>().GetComponentsInChildren<NICheckboxMesh>();
			Assert.Equal(3, checkboxes.Length);
			Assert.True(checkboxes[1].isChecked());

			myGame.Click("BackButton");
			myGame.Frames(OpenFrames);
		}

		[Fact]
		public void AnEarnedAchievementIsShownOnceAndOkClosesIt()
		{
			myGame.GoToMainMenu();
			// Clears the stored flag and resets the manager's achievements, so achieve2 counts as
			// not yet earned and can pop up again.
			GameContext.Stats.setBool("achieve_achieve2_COMPLETED", false);
			AchieveManager.reset("achieve");
			// As in a level: the first click lets the game clock run and starts the game, then a
			// trigger completes the achievement.
			ClickBlocker.setActive(false);
			ClickBlocker.setPaused(false);
			GameContext.Events.fireEvent(new ActionEvent("gameplay:started"));
			GameContext.Events.fireEvent(new TriggerCompletedEvent("achieveCompleted", "achieve2"));
			// Gives the AchieveFound window time to appear after the trigger.
			myGame.Frames(170);

			string screen = myGame.Screen();
			Assert.StartsWith("window Data/Windows/AchieveFound", screen);
			Assert.Contains("AchieveName: \"Granary\"", screen);
			Assert.Contains("CollectedAchievesText: \"Collected: " + AchieveManager.getCompletedAchievesCount() + "/3\"", screen);

			myGame.Click("OkButton");
			myGame.Frames(OpenFrames);
			Assert.StartsWith("window Data/Windows/mainMenuStandard\n", myGame.Screen());
			// The queue is empty: it does not come again, and the level start saves it for the player.
			myGame.Frames(170);
			Assert.DoesNotContain("AchieveFound", myGame.Screen());
			// Saving writes each completed achievement to Stats under achieve_<name>_COMPLETED.
			AchieveManager.save("achieve");
			Assert.True(GameContext.Stats.getBool("achieve_achieve2_COMPLETED", false));
		}
	}
}
