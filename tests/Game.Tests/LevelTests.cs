using System.Collections.Generic;
using App.Jobs;
using egypt;
using egypt.ui;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Level jobs: the map, a level's start, playing it (buildings, workers, resources, tasks), its
	/// end with stars and stats, and the pause.
	/// </summary>
	[Collection("Game")]
	public class LevelTests
	{
		private readonly GameFixture myGame;

		public LevelTests(GameFixture game)
		{
			myGame = game;
		}

		private static string mode()
		{
			return GameContext.GetCurrentGameplayMode().String;
		}

		private static float variable(string name)
		{
			return TypeConvert.asFloat(GameContext.GameLogic.getVariableValue(Str.create(name)));
		}

		private static void setVariable(string name, float value)
		{
			GameContext.GameLogic.setVariableValue(Str.create(name), value);
		}

		private static T find<T>(string name) where T : Component
		{
			GameObject gameObject = GameObject.Find(name);
			Assert.True(gameObject != null, "no active object " + name);
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// The map through a play-mode button of the main menu, with the map comics already seen,
		/// hints off (no tutorial scripts) and the levels from level 1 on not completed.
		/// </summary>
		private void openMap(string modeButton = "NewbieModeButton", int completedLevels = 0)
		{
			myGame.GoToMainMenu();
			// A win popup another test left open would hold the input.
			LevelWinPopup winPopup = ((EgyptBootManager)GameContext.BootManager()).myLevelWinPopup;
			if (winPopup.isActive())
			{
				winPopup.hideNow();
				myGame.Frames(10);
			}
			GameContext.Stats.setBool("MAP_COMICS_PLAYED", true);
			myGame.SetHints(false);
			foreach (string gameplayMode in new[] { "newbie", "expert", "relax" })
			{
				for (int level = 1; level <= 2; level++)
				{
					GameContext.Stats.setBool(gameplayMode + "_COMPLETED_LEVEL_" + level, level <= completedLevels);
					GameContext.Stats.setInt(gameplayMode + "_STARS_LEVEL_" + level, 0);
					GameContext.Stats.setInt(gameplayMode + "_BEST_TIME_LEVEL_" + level, 0);
				}
			}
			myGame.Click(modeButton);
			myGame.Frames(150);
			Assert.Contains("window Data/Windows/map", myGame.Screen());
		}

		/// <summary>
		/// Clicks through the level's dialog until the screen shows the window that follows it.
		/// </summary>
		private void passDialog(string nextWindow)
		{
			for (int i = 0; i < 40 && !myGame.Screen().Contains(nextWindow); i++)
			{
				if (GameObject.Find("Data_Windows_DialogScreen") != null)
				{
					Player.Host.Click("Data_Windows_DialogScreen", 0);
				}
				myGame.Frames(40);
			}
			string screen = myGame.Screen();
			Assert.True(screen.Contains(nextWindow), screen);
		}

		/// <summary>
		/// Level 1 from the map, through its start dialog, up to the level start window.
		/// </summary>
		private void openLevel1(string modeButton = "NewbieModeButton")
		{
			openMap(modeButton);
			myGame.Click("PlayLevelButton1");
			myGame.Frames(150);
			passDialog("window Data/Windows/LevelStartWindow");
		}

		/// <summary>
		/// The mouse rests on the object for a frame, as a player's does before pressing: a level
		/// object takes a press only once it is the hovered entity.
		/// </summary>
		private void hover(string name)
		{
			GameObject target = GameObject.Find(name);
			Collider collider = target.GetComponent<Collider>() ?? target.GetComponentInChildren<Collider>();
			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(collider.bounds.center));
			myGame.Frames(2);
		}

		private void clickEntity(string name)
		{
			hover(name);
			myGame.Click(name);
		}

		/// <summary>
		/// Level 1 running: Start pressed and the first click given (gameplay started).
		/// </summary>
		private void playLevel1(string modeButton = "NewbieModeButton")
		{
			openLevel1(modeButton);
			myGame.Click("StartButton");
			myGame.Frames(60);
			myGame.Click("MA: farm");
			myGame.Frames(30);
		}

		private void openFarmMenu()
		{
			clickEntity("MA: farm");
			myGame.Frames(30);
			Assert.Contains("InfoHeader: \"Farm\"", myGame.Screen());
		}

		[Fact]
		public void PlayModeChoiceOpensTheMapWithTheLevelsStates()
		{
			openMap("ExpertModeButton", 1);
			Assert.Equal("expert", mode());

			string screen = myGame.Screen();
			Assert.Contains("InfoText: \"Levels passed: 1/2\"", screen);
			NIButtonMesh passed = find<NIButtonMesh>("PlayLevelButton1");
			NIButtonMesh current = find<NIButtonMesh>("PlayLevelButton2");
			Assert.Equal("gmico1", passed.myMeshAnimator.getName().String);
			Assert.Equal("gmico1", current.myMeshAnimator.getName().String);
			Assert.Equal("PLAY_LEVEL_2", current.BUTTON_ACTION);

			// Hovering a level shows its info popup from the mode's stats.
			GameContext.Stats.setInt("expert_PLAY_TIMES_LEVEL_1", 4);
			hover("PlayLevelButton1");
			myGame.Frames(40);
			screen = myGame.Screen();
			Assert.Contains("popup MapInfoPopup", screen);
			Assert.Contains("\"Level 1\"", screen);
			Assert.Contains("\"Played 4 times\"", screen);

			// Nothing passed: the first level is current and the second one locked.
			openMap("ExpertModeButton", 0);
			Assert.Contains("InfoText: \"Levels passed: 0/2\"", myGame.Screen());
			Assert.Equal("gmico0", find<NIButtonMesh>("PlayLevelButton2").myMeshAnimator.getName().String);
			Assert.False(find<NIButtonMesh>("PlayLevelButton2").isEnabled());
			Assert.True(find<NIButtonMesh>("PlayLevelButton1").isEnabled());

			// Played, the pharaoh's two-frame loop at 30 fps ends 15 times a second, and an end
			// hook that keeps the sequence fires once for each end.
			MeshAnimator pharaoh = find<MeshAnimatorObject>("pharaoh").myMeshAnimator;
			int ends = 0;
			pharaoh.setEndAnimationHook(() => ends++);
			pharaoh.DeltaTimeUpdaterComponent.Play();
			myGame.Frames(60);
			pharaoh.DeltaTimeUpdaterComponent.SetRunning(false);
			Assert.InRange(ends, 14, 16);
		}

		[Fact]
		public void LevelStartsWithItsStartWindowAndTheFirstClickStartsGameplay()
		{
			openLevel1();
			string screen = myGame.Screen();
			Assert.Contains("Title: \"Level 1\"", screen);
			Assert.Contains("DescriptionTitle: \"Feed the village\"", screen);
			Assert.Contains("TaskText0: \"Harvest 10 food\"", screen);
			Assert.DoesNotContain("TaskText1", screen);
			Assert.Equal(1, LevelObject.getLevelObject().getLevelNum());

			List<string> actions = new List<string>();
			IListenerHolder listener = GameContext.Events.registerListener<ActionEvent>(evt => actions.Add(evt.ACTION));
			myGame.Click("StartButton");
			myGame.Frames(60);
			Assert.DoesNotContain("window Data/Windows/LevelStartWindow", myGame.Screen());
			Assert.DoesNotContain("gameplay:started", actions);

			// The first click, with the pointer resting on the farm, only starts the play.
			clickEntity("MA: farm");
			myGame.Frames(30);
			listener.unlisten();
			Assert.Contains("gameplay:started", actions);
			screen = myGame.Screen();
			Assert.DoesNotContain("InfoHeader: \"Farm\"", screen);
			Assert.Contains("workers: \"2|2\"", screen);
			Assert.Contains("gold: \"20\"", screen);
			Assert.Contains("taskText: \"Harvest 0/10 food\"", screen);
		}

		[Fact]
		public void BuildingButtonSendsAWorkerWhoseWorkProducesTheResource()
		{
			playLevel1();
			openFarmMenu();
			Assert.Contains("ButtonInfoText0: \"Harvest\"", myGame.Screen());

			myGame.Click("Button0");
			myGame.Frames(10);
			Assert.Equal(18f, variable("gold"));
			Assert.Equal(1, UnitWorkQueue.getFreeWorkersCount(Str.create("worker")));
			Assert.Contains("workers: \"1|2\"", myGame.Screen());

			for (int i = 0; i < 30 && variable("food") < 5; i++)
			{
				myGame.Frames(20);
			}
			Assert.Equal(5f, variable("food"));
			Assert.Contains("taskText: \"Harvest 5/10 food\"", myGame.Screen());

			// The worker walks back to the camp and is free again.
			for (int i = 0; i < 30 && UnitWorkQueue.getFreeWorkersCount(Str.create("worker")) < 2; i++)
			{
				myGame.Frames(20);
			}
			Assert.Equal(2, UnitWorkQueue.getFreeWorkersCount(Str.create("worker")));

			// The farm takes work again: a click elsewhere closes its panel, the next opens its menu.
			clickEntity("MA: buildplace");
			myGame.Frames(40);
			openFarmMenu();
			Assert.Contains("ButtonInfoText0: \"Harvest\"", myGame.Screen());
		}

		[Fact]
		public void FeatureCostIsSpentFromLogicVariablesAndRefundedOnCancel()
		{
			playLevel1();
			setVariable("gold", 3);
			openFarmMenu();

			myGame.Click("Button0");
			myGame.Frames(5);
			Assert.Equal(1f, variable("gold"));
			Assert.True(UnitWorkQueue.isEntityMarked(farm()));

			// Not enough gold for a second harvest: the feature refuses.
			FeaturesMenuFeature menu = (FeaturesMenuFeature)GameContext.ObjectDescriptors.getDescriptor(Str.create("farm")).getFeature(SystemStrings.str_featuresMenu);
			ActorWorkFeature harvest = (ActorWorkFeature)menu.getFeaturesInMenu().GetAt(0);
			Assert.False(harvest.canDoActions());

			// A right click cancels the queued work before the worker arrives and gives the cost back.
			hover("MA: farm");
			Assert.True(Player.Host.Click("MA: farm", 1));
			myGame.Frames(10);
			Assert.False(UnitWorkQueue.isEntityMarked(farm()));
			Assert.Equal(3f, variable("gold"));

			// A cost already covered at bind runs the actions at once, and with
			// unlistenAfterCompleted a later change of the cost variable runs them no more.
			FeatureBase autoCheck = FeatureFabric.loadFromJson(JsonSerializer.createFromText("{\"name\": \"autoCheckCost\", \"cost\": \"gold=1\", "
				+ "\"unlistenAfterCompleted\": true, \"actions\": [{\"action\": \"changeVariables\", \"variables\": \"stone+1\"}]}"));
			setVariable("stone", 0);
			autoCheck.bind(farm());
			myGame.Frames(2);
			Assert.Equal(1f, variable("stone"));
			setVariable("gold", 4);
			myGame.Frames(2);
			Assert.Equal(1f, variable("stone"));
			autoCheck.unbind(farm());
		}

		private static App.Editor.Events.Entity farm()
		{
			return GameContext.ObjectDescriptors.getEntitiesWithRole(Str.create("farm"))[0];
		}

		[Fact]
		public void FeatureOfALaterLevelIsLockedWithItsMessage()
		{
			playLevel1();
			openFarmMenu();
			string screen = myGame.Screen();
			Assert.Contains("ButtonInfoText1: \"Irrigate\"", screen);
			Assert.Contains("LockButton1", screen);
			Assert.False(find<NIButtonMesh>("Button1").isEnabled());

			// Hovering the locked button tells why it is locked; the open one what it needs.
			hover("Button1");
			myGame.Frames(40);
			Assert.Contains("\"Available from level 2\"", myGame.Screen());
			hover("Button0");
			myGame.Frames(40);
			Assert.Contains("\"Requires:\"", myGame.Screen());

			myGame.Click("Button1");
			myGame.Frames(10);
			Assert.Equal(20f, variable("gold"));
			Assert.False(UnitWorkQueue.isEntityMarked(farm()));
		}

		[Fact]
		public void BuildPlaceShowsTheBuildingInfoAndBuildsAFieldThatWorksAsOne()
		{
			playLevel1();
			clickEntity("MA: buildplace");
			myGame.Frames(30);
			string screen = myGame.Screen();
			Assert.Contains("InfoHeader: \"Building place\"", screen);
			Assert.Contains("ButtonInfoText0: \"Build a field\"", screen);
			// The temple's build switch is off: locked, with no info button to press.
			Assert.Contains("LockButton1", screen);
			Assert.False(find<NIButtonMesh>("InfoButton1").isEnabled());

			myGame.Click("InfoButton0");
			myGame.Frames(60);
			screen = myGame.Screen();
			Assert.Contains("window Data/Windows/BuildingInfoPopup", screen);
			Assert.Contains("HeaderText: \"Build a field\"", screen);
			Assert.Contains("ValueText: \"+10\"", screen);
			myGame.Click("OkButton");
			myGame.Frames(30);
			Assert.DoesNotContain("window Data/Windows/BuildingInfoPopup", myGame.Screen());

			// The click that closed the popup also closed the menu.
			clickEntity("MA: buildplace");
			myGame.Frames(30);
			myGame.Click("Button0");
			myGame.Frames(10);
			Assert.Equal(10f, variable("gold"));
			for (int i = 0; i < 40 && GameContext.ObjectDescriptors.getEntitiesWithRole(Str.create("field_1")).Count == 0; i++)
			{
				myGame.Frames(20);
			}
			Assert.Single(GameContext.ObjectDescriptors.getEntitiesWithRole(Str.create("field_1")));
			Assert.Empty(GameContext.ObjectDescriptors.getEntitiesWithRole(Str.create("buildingplaceforproduction")));

			// Still selected, it now shows as the field with the field's own work.
			myGame.Frames(60);
			screen = myGame.Screen();
			Assert.Contains("InfoHeader: \"Field\"", screen);
			Assert.Contains("ButtonInfoText0: \"Harvest\"", screen);
		}

		[Fact]
		public void LeavingALevelUnbindsItsEntitiesAndDropsItsWorkerBase()
		{
			playLevel1();
			Assert.Single(UnitWorkQueue.getWorkerBases(Str.create("worker")));
			Assert.Single(GameContext.ObjectDescriptors.getEntitiesWithRole(Str.create("farm")));

			myGame.GoToMainMenu();
			Assert.Empty(UnitWorkQueue.getWorkerBases(Str.create("worker")));
			Assert.Empty(GameContext.ObjectDescriptors.getEntitiesWithRole(Str.create("farm")));
		}

		[Fact]
		public void TriggerFiresWhenItsConditionVariableChanges()
		{
			myGame.GoToMainMenu();
			setVariable("food", 0);
			Trigger trigger = new Trigger(GameContext.GameLogic, false);
			trigger.unSerialize(JsonSerializer.createFromText("{\"op\": \">=\", \"var\": \"food\", \"value\": 10, \"action\": \"testFoodGoal\", \"parameter\": \"p\"}"));
			List<TriggerCompletedEvent> completed = new List<TriggerCompletedEvent>();
			IListenerHolder listener = GameContext.Events.registerListener<TriggerCompletedEvent>(evt =>
			{
				if (evt.TRIGGER_ACTION == "testFoodGoal")
				{
					completed.Add(evt);
				}
			});
			trigger.startListen();

			setVariable("food", 9);
			Trigger.syncCheckTriggers();
			Assert.Empty(completed);

			setVariable("food", 10);
			Assert.Empty(completed);
			Trigger.syncCheckTriggers();
			Assert.Single(completed);
			Assert.Equal("p", completed[0].myParameter);

			trigger.stopListen();
			listener.unlisten();
		}

		[Fact]
		public void ChangeVariablesTakesANegativeLiteralAsTheOperandOfEachOperator()
		{
			myGame.GoToMainMenu();
			setVariable("gold", 1);
			setVariable("food", 4);
			setVariable("stone", 10);
			ni.game.logic.actions.ActionBase action = ni.game.logic.actions.ActionFabric.loadFromJson(JsonSerializer.createFromText(
				"{\"action\": \"changeVariables\", \"variables\": \"gold=-5;food*-2;stone-3\"}"));
			bool completed = false;
			action.process(null, null, () => completed = true);

			Assert.True(completed);
			Assert.Equal(-5f, variable("gold"));
			Assert.Equal(-8f, variable("food"));
			Assert.Equal(7f, variable("stone"));
		}

		[Fact]
		public void CompletingTheTasksWinsTheLevelWithStarsStatsAndTheNextLevelOpen()
		{
			playLevel1();
			setVariable("food", 10);
			myGame.Frames(150);
			passDialog("window Data/Windows/LevelWinPopup");
			Assert.Equal(3, GameContext.Stats.getInt("newbie_STARS_LEVEL_1"));
			Assert.True(GameContext.Stats.getBool("newbie_COMPLETED_LEVEL_1", false));
			Assert.True(GameContext.Stats.getInt("newbie_PLAY_TIMES_LEVEL_1") >= 1);
			Assert.True(GameContext.Stats.getInt("newbie_BEST_TIME_LEVEL_1") > 0);
			Assert.True(AchieveManagerCompleted("achieve0"));

			myGame.Click("NextButton");
			myGame.Frames(150);
			Assert.Contains("window Data/Windows/map", myGame.Screen());
			Assert.Contains("InfoText: \"Levels passed: 1/2\"", myGame.Screen());
			Assert.Equal("gmico4", find<NIButtonMesh>("PlayLevelButton1").myMeshAnimator.getName().String);
			Assert.True(find<NIButtonMesh>("PlayLevelButton2").isEnabled());
			Assert.Equal("gmico1", find<NIButtonMesh>("PlayLevelButton2").myMeshAnimator.getName().String);
		}

		private static bool AchieveManagerCompleted(string name)
		{
			return ni.game.achievements.AchieveManager.getAchieve(name).getCompleted();
		}

		[Fact]
		public void StarsComeFromTheStarTimesWithNewbieExtraTime()
		{
			// 70 s: past the 60 s three-star time, so expert gets two stars and newbie, with its
			// extra minute, three.
			foreach (string modeButton in new[] { "ExpertModeButton", "NewbieModeButton" })
			{
				playLevel1(modeButton);
				setVariable("levelTime", 70000);
				setVariable("food", 10);
				myGame.Frames(30);
				Assert.Equal(modeButton == "NewbieModeButton" ? 3 : 2, GameContext.Stats.getInt(mode() + "_STARS_LEVEL_1"));
				Assert.Equal(70, GameContext.Stats.getInt(mode() + "_BEST_TIME_LEVEL_1") / 1000);
			}
		}

		[Fact]
		public void PauseOpensFromItsButtonOrFocusLossButNotOverTheStartWindow()
		{
			openLevel1();
			GameContext.Events.fireEvent(new ActionEvent("PAUSE_GAME"));
			myGame.Frames(30);
			Assert.DoesNotContain("PauseGameBoxStandard", myGame.Screen());

			myGame.Click("StartButton");
			myGame.Frames(60);
			myGame.Click("MA: farm");
			myGame.Frames(30);
			myGame.Click("PauseButton");
			myGame.Frames(60);
			Assert.Contains("window Data/Windows/PauseGameBoxStandard", myGame.Screen());

			myGame.Click("ContinueButton");
			myGame.Frames(60);
			Assert.DoesNotContain("window Data/Windows/PauseGameBoxStandard", myGame.Screen());

			EngineLoop.SendApplicationFocus(false);
			myGame.Frames(60);
			Assert.Contains("window Data/Windows/PauseGameBoxStandard", myGame.Screen());

			myGame.Click("ReplayButton");
			myGame.Frames(60);
			Assert.Contains("FirstText: \"Restart the level?\"", myGame.Screen());
			myGame.Click("CancelButton");
			myGame.Frames(30);
			// Replay asks again after No.
			myGame.Click("ReplayButton");
			myGame.Frames(60);
			Assert.Contains("FirstText: \"Restart the level?\"", myGame.Screen());
			myGame.Click("CancelButton");
			myGame.Frames(30);
			myGame.Click("ContinueButton");
			myGame.Frames(60);
			Assert.DoesNotContain("window Data/Windows/PauseGameBoxStandard", myGame.Screen());

			// Map, confirmed: the pause box goes with the level and leaves the map's icons free.
			myGame.Click("PauseButton");
			myGame.Frames(60);
			myGame.Click("MapButton");
			myGame.Frames(60);
			myGame.Click("ActionButton");
			myGame.Frames(150);
			Assert.StartsWith("window Data/Windows/map\n", myGame.Screen());
			Assert.Null(GameObject.Find("ContinueButton"));
			myGame.Click("PlayLevelButton1");
			myGame.Frames(150);
			Assert.Contains("window Data/Levels/level001", myGame.Screen());
		}
	}
}
