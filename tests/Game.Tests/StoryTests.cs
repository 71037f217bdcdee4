/*
 * Drives the running game through its story flow and checks what each step leaves on the screen
 * text dump, in stored stats and in logic variables. Each test steers it by firing action events,
 * setting stats, clicking named objects and advancing a set number of frames through the shared
 * fixture. The frame counts give each load or window change time to finish before the next click
 * or check. Tests share one game through the collection, so most put back the stats they changed
 * before returning. Private helpers wrap the common paths: level 1 up to its start window, and
 * level 2 up to gameplay.
 */
using Alignments;
using App.Jobs;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.tutorial;
using ni.manuscript;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Story jobs: briefings and comics, dialogs, tutorial scripts, the god box, gifts and science.
	/// </summary>
	[Collection("Game")]
	public class StoryTests
	{
		/// <summary>
		/// Collection fixture: the game and its stats live on from one test in the collection to
		/// the next.
		/// </summary>
		private readonly GameFixture myGame;

		public StoryTests(GameFixture game)
		{
			myGame = game;
		}

		/// <summary>
		/// Stats keys such as _COMPLETED_LEVEL_1 or _SCIENCE_POINTS are prefixed with this mode
		/// string, so they are read and set for the current gameplay mode.
		/// </summary>
		private static string mode()
		{
			return GameContext.GetCurrentGameplayMode().String;
		}

		/// <summary>
		/// Used to compare resources and counters such as gold before and after an event.
		/// </summary>
		private static int variable(string name)
		{
			return TypeConvert.asInt(GameContext.GameLogic.getVariableValue(Str.create(name)));
		}

		/// <summary>
		/// Sends a named action event, such as PLAY_LEVEL_1 or GOTO_MAP, so a test can jump to a
		/// screen without clicking its way there.
		/// </summary>
		private static void fire(string action)
		{
			GameContext.Events.fireEvent(new ActionEvent(action));
		}

		/// <summary>
		/// A left click where nothing in particular is: the screen's lower left part.
		/// </summary>
		private void clickAnywhere()
		{
			EngineLoop.SetMousePosition(new Vector3(40f, 40f, 0f));
			// Press and release go in separate frames, so the game sees a frame with the button
			// down followed by one with it up.
			EngineLoop.SetMouseButton(0, true);
			EngineLoop.RunFrame();
			EngineLoop.SetMouseButton(0, false);
			EngineLoop.RunFrame();
		}

		/// <summary>
		/// Moves the mouse onto the named object for a few frames, then clicks it, as a player
		/// does: an object takes a press only once the pointer is over it.
		/// </summary>
		private void hoverAndClick(string name)
		{
			// Aims at the collider's bounds centre, so the pointer lands on the object's shape. If
			// no object has the name, GameObject.Find returns null and this line throws.
			Collider collider = GameObject.Find(name).GetComponentInChildren<Collider>();
			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(collider.bounds.center));
			myGame.Frames(3);
			myGame.Click(name);
		}

		/// <summary>
		/// Plays level 1 from the main menu through its start dialog (two frames, a click each once
		/// the text box swap is over) to the level start window.
		/// </summary>
		private string playLevel1ToStartWindow(bool showHints)
		{
			myGame.GoToMainMenu();
			// Clearing the completion flag keeps level 1 on its first-play path, with its dialogs
			// and tutorial scripts loaded. TutorialScriptsAreLeftOutOnReplayOfACompletedLevel
			// shows that a completed level drops those scripts.
			GameContext.Stats.setBool(mode() + "_COMPLETED_LEVEL_1", false);
			myGame.SetHints(showHints);
			fire("PLAY_LEVEL_1");
			myGame.Frames(160);
			// The screen is captured after the load and before any click, so callers can check the
			// opening dialog text.
			string dialog = myGame.Screen();
			myGame.Click("Data_Windows_DialogScreen");
			myGame.Frames(70);
			myGame.Click("Data_Windows_DialogScreen");
			myGame.Frames(70);
			return dialog;
		}

		[Fact]
		public void FirstMapVisitPlaysTheMapComicsOnceThenOpensTheMap()
		{
			myGame.GoToMainMenu();
			// Clearing the flag forces the comic path; the test checks at the end that viewing the
			// comic sets the flag again.
			GameContext.Stats.setBool("MAP_COMICS_PLAYED", false);

			fire("GOTO_MAP");
			myGame.Frames(120);
			Assert.Contains("Text: \"Long ago, the Nile gave life to a great kingdom.\"", myGame.Screen());

			myGame.Click("Data_Windows_ComicsScreen");
			myGame.Frames(20);
			Assert.Contains("Text: \"The young Pharaoh has sent you to build new cities along its banks.\"", myGame.Screen());
			// After two of its frames the comic still covers everything, and the map window is not
			// loaded yet.
			Assert.DoesNotContain("window Data/Windows/map", myGame.Screen());

			myGame.Click("Data_Windows_ComicsScreen");
			myGame.Frames(20);
			// The third click ends the comic, and the map gets 120 frames to open.
			myGame.Click("Data_Windows_ComicsScreen");
			myGame.Frames(120);
			string map = myGame.Screen();
			Assert.Contains("window Data/Windows/map", map);
			Assert.DoesNotContain("ComicsScreen", map);
			Assert.True(GameContext.Stats.getBool("MAP_COMICS_PLAYED", false));

			// Once played, the map opens at once.
			myGame.GoToMainMenu();
			fire("GOTO_MAP");
			myGame.Frames(120);
			Assert.Contains("window Data/Windows/map", myGame.Screen());
			Assert.DoesNotContain("ComicsScreen", myGame.Screen());
		}

		[Fact]
		public void BriefingBeforeLevel2PlaysItsComicsAndDialogThenLoadsTheLevel()
		{
			myGame.GoToMainMenu();
			fire("PLAY_LEVEL_2");
			myGame.Frames(120);
			string comics = myGame.Screen();
			// PLAY_LEVEL_2 opens the briefing comic first; level002 only appears after the dialog
			// that follows it.
			Assert.Contains("window Data/Briefings/briefing002", comics);
			Assert.Contains("Text: \"The temple of Ra needs stone, more stone than anyone has ever cut.\"", comics);

			myGame.Click("Data_Windows_ComicsScreen");
			myGame.Frames(20);
			Assert.Contains("Text: \"A quarry lies hidden in the hills beyond the river.\"", myGame.Screen());
			myGame.Click("Data_Windows_ComicsScreen");
			myGame.Frames(60);
			string dialog = myGame.Screen();
			// The dialog line contains the profile name, so the expected text is built from the
			// stats.
			Assert.Contains("DialogTextRight: \"Cut the stone, " + GameContext.Stats.getUserProfileName() + ", and the temple will stand for a thousand years.\"", dialog);
			Assert.DoesNotContain("window Data/Levels/level002", dialog);

			myGame.Click("Data_Windows_DialogScreen");
			// After the last dialog click, 160 frames cover the level load and the start window.
			myGame.Frames(160);
			string level = myGame.Screen();
			Assert.Contains("window Data/Levels/level002", level);
			Assert.Contains("window Data/Windows/LevelStartWindow", level);
			Assert.DoesNotContain("DialogScreen", level);
			Assert.DoesNotContain("ComicsScreen", level);
		}

		[Fact]
		public void Level1DialogsPlayBeforeTheStartWindowAndAfterTheWin()
		{
			string dialog = playLevel1ToStartWindow(true);
			string name = GameContext.Stats.getUserProfileName();

			Assert.Contains("window Data/Windows/DialogScreen", dialog);
			Assert.Contains("DialogTextLeft: \"Welcome, " + name + "! The village is hungry and waits for your orders.\"", dialog);
			string start = myGame.Screen();
			Assert.DoesNotContain("DialogScreen", start);
			Assert.Contains("window Data/Windows/LevelStartWindow", start);
			Assert.Contains("window Data/Levels/level001", start);

			// The afterword dialog comes between the win and the win popup.
			GameContext.Stats.setBool("CURRENT_HINT_CHECKBOX_STATE", false);
			// The hint checkbox state is off for the rest of this test, so the farm click below
			// starts gameplay without the tutorial. It is restored at the end.
			myGame.Click("StartButton");
			myGame.Frames(60);
			myGame.Click("MA: farm");
			myGame.Frames(30);
			// Setting food straight to 10 brings the win, as the afterword check below shows. The
			// 200 frames let the win play out up to the afterword dialog.
			GameContext.GameLogic.setVariableValue(Str.create("food"), 10);
			myGame.Frames(200);
			string afterword = myGame.Screen();
			Assert.Contains("DialogTextLeft: \"Well done, " + name + "! Nobody will go hungry this year.\"", afterword);
			// The win popup waits behind the dialog until it is clicked away.
			Assert.DoesNotContain("LevelWinPopup", afterword);

			myGame.Click("Data_Windows_DialogScreen");
			myGame.Frames(100);
			string win = myGame.Screen();
			Assert.DoesNotContain("DialogScreen", win);
			Assert.Contains("window Data/Windows/LevelWinPopup", win);
			// Next goes on to the map.
			GameContext.Stats.setBool("MAP_COMICS_PLAYED", true);
			// MAP_COMICS_PLAYED was set true just above, so the map comic does not come between
			// Next and the map.
			myGame.Click("NextButton");
			myGame.Frames(120);
			string next = myGame.Screen();
			Assert.DoesNotContain("LevelWinPopup", next);
			Assert.Contains("window Data/Windows/map", next);
			// Puts the shared stats back, so later tests start with the hint checkbox on and level
			// 1 not completed.
			GameContext.Stats.setBool("CURRENT_HINT_CHECKBOX_STATE", true);
			GameContext.Stats.setBool(mode() + "_COMPLETED_LEVEL_1", false);
		}

		[Fact]
		public void Level1TutorialFogsTheLevelUntilTheFarmIsClicked()
		{
			playLevel1ToStartWindow(true);
			myGame.Click("StartButton");
			myGame.Frames(60);
			// After the start window closes, and before the first click in the level, the fog is
			// not up yet.
			Assert.False(TutorialManager.isFogScreenOpened());

			// The first click in the level starts the gameplay and the tutorial with it.
			myGame.Click("MA: farm");
			myGame.Frames(30);
			string face = myGame.Screen();
			// Fog, tutorial flag and darken mode all come up with the first hint.
			Assert.True(TutorialManager.isFogScreenOpened());
			Assert.True(TutorialManager.isTutorialActive());
			Assert.True(TutorialManager.isDarkenMode);
			Assert.Contains("window FaceTutorialBox", face);
			Assert.Contains("Text: \"I will show you how to run the village. Click to continue.\"", face);

			// Closing the face hint with a click on the farm does not count for the next step too.
			hoverAndClick("MA: farm");
			myGame.Frames(30);
			string box = myGame.Screen();
			// The farm click only closed the face box; the farm step that follows is still open,
			// with its text and checkbox.
			Assert.DoesNotContain("FaceTutorialBox", box);
			Assert.Contains("window TutorialBox", box);
			Assert.Contains("TutorialText: \"Click the farm to see what it can do.\"", box);
			Assert.Contains("HideTutorialsCheckbox", box);
			Assert.DoesNotContain("MouseIcon", box);

			// A click elsewhere does not end this step, nor does the box's hide-hints checkbox,
			// which turns the hints off for later levels; the lit farm does.
			clickAnywhere();
			myGame.Frames(30);
			Assert.Contains("window TutorialBox", myGame.Screen());
			hoverAndClick("HideTutorialsCheckbox");
			myGame.Frames(10);
			// The checkbox clears CURRENT_HINT_CHECKBOX_STATE at once, while the current tutorial
			// box stays open.
			Assert.False(GameContext.Stats.getBool("CURRENT_HINT_CHECKBOX_STATE", true));
			Assert.Contains("window TutorialBox", myGame.Screen());
			hoverAndClick("MA: farm");
			myGame.Frames(30);

			string after = myGame.Screen();
			// The click on the lit farm ends the tutorial, taking down the fog, the darkening and
			// the tutorial flag, and also opens the farm's info panel.
			Assert.False(TutorialManager.isFogScreenOpened());
			Assert.False(TutorialManager.isTutorialActive());
			Assert.False(TutorialManager.isDarkenMode);
			Assert.DoesNotContain("TutorialBox", after);
			Assert.Contains("InfoHeader: \"Farm\"", after);
			// Restores the hint checkbox stat that the checkbox click cleared.
			GameContext.Stats.setBool("CURRENT_HINT_CHECKBOX_STATE", true);
		}

		[Fact]
		public void WithHintsOffTheTutorialGoesStraightToItsEnd()
		{
			playLevel1ToStartWindow(false);
			myGame.Click("StartButton");
			myGame.Frames(60);
			myGame.Click("MA: farm");
			myGame.Frames(30);

			// With hints off, the same first click leaves no fog and no tutorial box.
			Assert.False(TutorialManager.isFogScreenOpened());
			Assert.False(TutorialManager.isTutorialActive());
			Assert.DoesNotContain("TutorialBox", myGame.Screen());
			// SetHints(false) changed the shared hint state, so it is turned back on for later
			// tests.
			GameContext.Stats.setBool("CURRENT_HINT_CHECKBOX_STATE", true);
		}

		[Fact]
		public void TutorialScriptsAreLeftOutOnReplayOfACompletedLevel()
		{
			myGame.GoToMainMenu();
			GameContext.Stats.setBool(mode() + "_COMPLETED_LEVEL_1", false);
			fire("PLAY_LEVEL_1");
			myGame.Frames(100);
			Assert.Contains("window Data/Levels/level001", myGame.Screen());
			// On a first play, the level load puts both tutorial scripts into the script engine.
			Assert.NotNull(ManuscriptEngine.getScript("tutorial1"));
			Assert.NotNull(ManuscriptEngine.getScript("easterEggItemTutorial"));

			myGame.GoToMainMenu();
			GameContext.Stats.setBool(mode() + "_COMPLETED_LEVEL_1", true);
			fire("PLAY_LEVEL_1");
			myGame.Frames(100);
			Assert.Contains("window Data/Levels/level001", myGame.Screen());
			// With the level marked completed, the same load leaves them out, so getScript returns
			// null.
			Assert.Null(ManuscriptEngine.getScript("tutorial1"));
			Assert.Null(ManuscriptEngine.getScript("easterEggItemTutorial"));
			GameContext.Stats.setBool(mode() + "_COMPLETED_LEVEL_1", false);
		}

		/// <summary>
		/// Loads level 2 straight through the level loader, without the briefing comic and dialog
		/// that PLAY_LEVEL_2 plays, and then starts it with a farm click. No frames run after that
		/// last click, so callers must advance frames for it to take effect.
		/// </summary>
		private void loadLevel2ToGameplay()
		{
			myGame.GoToMainMenu();
			GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level002"), 0, true, false);
			myGame.Frames(120);
			myGame.Click("StartButton");
			myGame.Frames(60);
			myGame.Click("MA: farm");
		}

		[Fact]
		public void GodBoxOfLevel2GivesItsProfitWhenItsScrollIsClosed()
		{
			loadLevel2ToGameplay();
			// After 150 frames of gameplay the god box shows only its small question scroll, with
			// no message yet.
			myGame.Frames(150);
			string small = myGame.Screen();
			Assert.Contains("window Data/Windows/GodBoxQuestion", small);
			Assert.Contains("  questionScroll\n", small);
			Assert.DoesNotContain("messageGodBoxText", small);
			int gold = variable("gold");

			// Opening the scroll swaps it for the full message showing a bonus of 10.
			myGame.Click("questionScroll");
			myGame.Frames(90);
			string big = myGame.Screen();
			Assert.DoesNotContain("  questionScroll\n", big);
			Assert.Contains("messageGodBoxText: \"The gods are pleased with your work and send you gold.\"", big);
			Assert.Contains("bonusValue: \"10\"", big);
			// The message is shown, but the gold is not paid yet.
			Assert.Equal(gold, variable("gold"));

			clickAnywhere();
			myGame.Frames(60);
			// Closing the message with a click pays the 10 shown above.
			Assert.Equal(gold + 10, variable("gold"));
			Assert.DoesNotContain("GodBoxQuestion", myGame.Screen());
		}

		[Fact]
		public void CasketOfLevel2GivesItsGiftWhichCountsAsFoundOnTheWin()
		{
			myGame.GoToMainMenu();
			// Clears gift 0's found flag, so the casket is present and the gift can be found
			// again.
			GameContext.Stats.setBool(mode() + "_GIFT_FOUND_0", false);
			myGame.SetHints(true);
			loadLevel2ToGameplay();
			myGame.Frames(30);
			// The level's giftIndex ties its casket to gift 0, which is the index used in the
			// pharaongift0 and _GIFT_FOUND_0 keys below.
			Assert.Equal("0", ((EELevelObject)LevelObject.getLevelObject()).getLevelString(Str.create("giftIndex")).String);

			hoverAndClick("MA: casket1");
			myGame.Frames(30);
			Assert.Contains("Text: \"You found a gift of the Pharaoh! See all the gifts you found on the map.\"", myGame.Screen());
			clickAnywhere();
			myGame.Frames(250);
			// After the hint closes, the gift is counted in the level variable, but it is not yet
			// stored as found in stats.
			Assert.Equal(1, variable("pharaongift0"));
			Assert.False(GameContext.Stats.getBool(mode() + "_GIFT_FOUND_0", false));

			// Setting stone to 10 wins level 2, and the win stores the gift as found.
			GameContext.GameLogic.setVariableValue(Str.create("stone"), 10);
			myGame.Frames(60);
			Assert.True(GameContext.Stats.getBool(mode() + "_GIFT_FOUND_0", false));

			// A found gift's casket is gone from the level.
			loadLevel2ToGameplay();
			Assert.Null(GameObject.Find("MA: casket1"));
			// Clears the flag again so other tests see the casket.
			GameContext.Stats.setBool(mode() + "_GIFT_FOUND_0", false);
			// The first click's gameplay start lands here, not in the next test's menu.
			myGame.Frames(30);
		}

		[Fact]
		public void GiftsWindowPutsAFoundGiftInItsPlace()
		{
			myGame.GoToMainMenu();
			// Gift 3 is found but not yet shown, so the gifts window offers it as a loose icon to
			// be placed.
			GameContext.Stats.setBool(mode() + "_GIFT_FOUND_3", true);
			GameContext.Stats.setBool(mode() + "_GIFT_SHOWN_3", false);

			fire("GOTO_GIFTS");
			myGame.Frames(90);
			string found = myGame.Screen();
			Assert.Contains("window Data/Windows/gifts", found);
			Assert.Contains("SpecialResourceIcon", found);
			// Reads the counter's first number, because other gifts may already be shown. For
			// example, "5 / 20" splits to "5 / 20\"..." and then to "5", giving 5.
			int shown = int.Parse(found.Split("giftsCounterText: \"")[1].Split(' ')[0]);

			myGame.Click("SpecialResourceIcon");
			myGame.Frames(150);
			string placed = myGame.Screen();
			Assert.Contains("giftsCounterText: \"" + (shown + 1) + " / 20\"", placed);
			Assert.DoesNotContain("SpecialResourceIcon", placed);
			Assert.True(GameContext.Stats.getBool(mode() + "_GIFT_SHOWN_3", false));
			// Placing the gift marks it shown and gives slot object gift3 the gift's mesh, while
			// the level variable pharaongift3 stays 0.
			Assert.Equal(0, variable("pharaongift3"));
			Assert.Equal("giftsofpharaoh3", GameObject.Find("gift3").GetComponent<ni.game.based.MeshAnimatorObject>().getResName().String);

			// Shown gifts are in place at once the next time.
			myGame.Click("BackButton");
			myGame.Frames(30);
			fire("GOTO_GIFTS");
			myGame.Frames(90);
			string again = myGame.Screen();
			Assert.Contains("giftsCounterText: \"" + (shown + 1) + " / 20\"", again);
			Assert.DoesNotContain("SpecialResourceIcon", again);

			// Hovering a placed gift names it.
			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(GameObject.Find("gift3").GetComponentInChildren<Collider>().bounds.center));
			myGame.Frames(40);
			// Gift index 3 is named with number 4.
			Assert.Contains("\"Gift of the Pharaoh 4\"", myGame.Screen());
			myGame.Click("BackButton");
			myGame.Frames(30);
		}

		[Fact]
		public void ExploredGoldPanningRaisesGoldProductionInLevels()
		{
			// Gold panning is science item 6, the first item on the last science page in the test
			// below. While it is explored, this variable is raised by AppConfig.ScienceItem6Delta
			// over its default when a level loads.
			Str production = Str.create("item_gold_gold_production_1");
			myGame.GoToMainMenu();
			GameContext.Stats.setBool(mode() + "_SCIENCE_EXPLORED_6", true);
			fire("PLAY_LEVEL_1");
			myGame.Frames(100);
			// The default value carries no delta, so with the flag cleared the next load gives
			// back the plain default.
			int defaultValue = TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(production));
			Assert.Equal(defaultValue + AppConfig.ScienceItem6Delta, variable("item_gold_gold_production_1"));

			myGame.GoToMainMenu();
			GameContext.Stats.setBool(mode() + "_SCIENCE_EXPLORED_6", false);
			fire("PLAY_LEVEL_1");
			myGame.Frames(100);
			Assert.Equal(defaultValue, variable("item_gold_gold_production_1"));
		}

		[Fact]
		public void ScienceBuysAnItemWithItsPointsAndMarksItExplored()
		{
			myGame.GoToMainMenu();
			// 3 points: item 1 costs 1, which leaves 2, less than the 3 that each item on the last
			// page costs.
			GameContext.Stats.setInt(mode() + "_SCIENCE_POINTS", 3);
			GameContext.Stats.setBool(mode() + "_SCIENCE_EXPLORED_1", false);
			// Resets the explore counter, so exploring raises it from 0 to exactly 1.
			GameContext.GameLogic.setVariableValue(Str.create("global.science1.explore.counter"), 0);

			fire("GOTO_SCIENCE");
			myGame.Frames(60);
			string before = myGame.Screen();
			Assert.Contains("window Data/Windows/ScienceBox", before);
			Assert.Contains("item_name1: \"Better tools\"", before);
			Assert.Contains("item_cost1: \"1\"", before);
			Assert.DoesNotContain("explored_text1", before);

			myGame.Click("explore_button1");
			myGame.Frames(80);

			// One point spent: 3 - 1 = 2.
			Assert.Equal(2, GameContext.Stats.getInt(mode() + "_SCIENCE_POINTS"));
			Assert.True(GameContext.Stats.getBool(mode() + "_SCIENCE_EXPLORED_1"));
			Assert.Equal(1, variable("global.science1.explore.counter"));
			string after = myGame.Screen();
			Assert.Contains("SciencePointsText: \"2\"", after);
			Assert.Contains("explored_text1: \"Explored\"", after);
			// Once an item is explored, its button gives way to the explored text.
			Assert.DoesNotContain("explore_button1", after);

			// The last page holds items 6..8, costing 3 each: more than is left.
			myGame.Click("tab_button2");
			myGame.Frames(5);
			myGame.Click("explore_button0");
			myGame.Frames(30);
			Assert.Contains("item_name0: \"Gold panning\"", myGame.Screen());
			// With 2 points against a cost of 3, the click leaves points and explored flag
			// unchanged.
			Assert.Equal(2, GameContext.Stats.getInt(mode() + "_SCIENCE_POINTS"));
			Assert.False(GameContext.Stats.getBool(mode() + "_SCIENCE_EXPLORED_6"));

			myGame.Click("BackButton");
			myGame.Frames(30);
			Assert.DoesNotContain("ScienceBox", myGame.Screen());
		}

		[Fact]
		public void ScriptOfTheEngineLibraryRunsItsCommands()
		{
			myGame.GoToMainMenu();
			// Sets up a tutorial state by hand: fog up and the logic's tutorial flag on.
			TutorialManager.openFogScreen();
			GameContext.GameLogic.setVariableValue(SystemStrings.str_IsTutorialActive, 1);
			// The script darkens all objects and then calls the library script endTutorial. Within
			// five frames that undoes the fog, the darkening and the flag.
			ManuscriptEngine.loadScript(JsonSerializer.createFromText(
				"{\"name\": \"callsEndTutorial\", \"commands\": [{\"function\": \"darkenAllObjects\"}, {\"function\": \"library\", \"name\": \"endTutorial\"}]}"));
			// Loading alone runs nothing; the fog stays up until frames are run.
			Assert.True(TutorialManager.isFogScreenOpened());

			myGame.Frames(5);

			Assert.False(TutorialManager.isFogScreenOpened());
			Assert.False(TutorialManager.isDarkenMode);
			Assert.False(TutorialManager.isTutorialActive());
			// After running, the calling script is gone from the engine, while endTutorial is now
			// loaded in it.
			Assert.Null(ManuscriptEngine.getScript("callsEndTutorial"));
			Assert.NotNull(ManuscriptEngine.getScript("endTutorial"));
		}
	}
}
