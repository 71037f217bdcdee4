using System.IO;
using System.Text.Json;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;
using ni.animation;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The in-game editors: the level editor (CheatCommands.LoadTempLevel), the composite
	/// animation editor (the SceneView window) and the animation importer. Files the editors
	/// write into the game data are put back as shipped.
	/// </summary>
	[Collection("Game")]
	public class EditorTests
	{
		private const string Level1File = "Assets/Resources/Common/Data/Levels/level001.txt";
		private const string AnimationIndexFile = "Assets/Resources/Common/Animation/meshAnimator.txt";
		private const string CustomAnimationFolder = "Assets/Resources/Common/Animation/custom";
		private const string ImportFolder = "Assets/Resources/Common/Animation/importtest";

		private readonly GameFixture myGame;

		public EditorTests(GameFixture game)
		{
			myGame = game;
		}

		/// <summary>
		/// Level 1 played from the main menu. A briefing that an earlier test left unfinished still
		/// has its completion pending, and that takes the first level start on to the map; the
		/// level is then played again.
		/// </summary>
		private void playLevel1()
		{
			myGame.GoToMainMenu();
			GameContext.Stats.setBool("CURRENT_HINT_CHECKBOX_STATE", false);
			for (int attempt = 0; attempt < 2 && LevelObject.getLevelObject() == null; attempt++)
			{
				GameContext.BootManager().playLevel("1");
				myGame.Frames(100);
			}
			Assert.True(LevelObject.getLevelObject() != null, myGame.Screen());
		}

		/// <summary>
		/// Level 1 played, then loaded again in the level editor.
		/// </summary>
		private LevelEditor2 openLevelEditor()
		{
			playLevel1();
			CheatCommands.LoadTempLevel(1);
			myGame.Frames(60);
			return CheatCommands.GetEditorSession();
		}

		/// <summary>
		/// Out of the editor and back to the main menu, as the other tests start from there.
		/// </summary>
		private void leaveEditor()
		{
			GameContext.IsEditorRunning(false);
			myGame.GoToMainMenu();
		}

		private void clickEntity(string name)
		{
			GameObject target = GameObject.Find(name);
			Collider collider = target.GetComponent<Collider>() ?? target.GetComponentInChildren<Collider>();
			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(collider.bounds.center));
			myGame.Frames(2);
			myGame.Click(name);
			myGame.Frames(5);
		}

		/// <summary>
		/// A click on the object at path (names joined by '/'), as the player's click is made.
		/// </summary>
		private void clickObject(string path)
		{
			GameObject target = GameObject.Find(path);
			Assert.True(target != null, "no active object " + path);
			clickObject(target);
		}

		private void clickObject(GameObject target)
		{
			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center));
			EngineLoop.SetMouseButton(0, true);
			myGame.Frames(1);
			EngineLoop.SetMouseButton(0, false);
			myGame.Frames(3);
		}

		/// <summary>
		/// A left click with Ctrl held at a point of the level.
		/// </summary>
		private void ctrlClick(Vector3 worldPoint)
		{
			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(worldPoint));
			myGame.Frames(2);
			EngineLoop.SetMouseButton(0, true);
			EngineLoop.PressKey(KeyCode.LeftControl);
			myGame.Frames(1);
			EngineLoop.SetMouseButton(0, false);
			myGame.Frames(3);
		}

		/// <summary>
		/// A click on the checkbox of the composite editor's part list row for the part.
		/// </summary>
		private void clickPartRow(string partName)
		{
			foreach (App.Editor.Checkboxes.DotListRow row in Object.FindObjectOfType<PartList>().GetComponentsInChildren<App.Editor.Checkboxes.DotListRow>())
			{
				if (row.GetValue().String == partName)
				{
					clickObject(row.GetItemCheckbox().gameObject);
					return;
				}
			}
			throw new Xunit.Sdk.XunitException("no part row " + partName);
		}

		private static TransformComponent transformOf(Entity entity)
		{
			return entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
		}

		private static JsonElement farmRecord(JsonElement level)
		{
			foreach (JsonElement entity in level.GetProperty("entities").EnumerateArray())
			{
				if (entity.GetProperty("name").GetString() == "farm")
				{
					return entity;
				}
			}
			throw new Xunit.Sdk.XunitException("no farm in the level file");
		}

		[Fact]
		public void LevelEditorOpensOnALevelSavesItAndLoadsItAgain()
		{
			byte[] shipped = File.ReadAllBytes(Level1File);
			try
			{
				LevelEditor2 session = openLevelEditor();
				Assert.NotNull(session);
				Assert.True(GameContext.IsEditorRunning());
				string screen = myGame.Screen();
				Assert.Contains("window Data/Windows/EditorMainPanel", screen);
				Assert.Contains("window LevelEditorMainWindow", screen);
				Assert.Contains("window Data/Windows/EditorPropertiesWindow", screen);
				Assert.Contains("window Data/Levels/level001", screen);
				Assert.Equal("1", GameObject.Find("LevelNumberInputField").GetComponent<InputFieldObject>().getValue());
				Assert.False(session.IsEditing());

				// A click selects the farm; the properties window shows it.
				clickEntity("MA: farm");
				Assert.Equal(1, session.GetSelectionCount());
				screen = myGame.Screen();
				Assert.Contains("TitleText: \"farm\"", screen);
				Assert.Contains("ValueText: \"1.5\"", screen);

				// The right arrow (handed on by CheatCommands.OnKeyDown) moves it a step.
				session.HandleKeyDown(new KeyDownEvent(KeyCode.RightArrow));
				Assert.True(session.IsEditing());

				// Save writes the level's own file and loads it again in the editor.
				myGame.Click("SaveButton");
				myGame.Frames(60);
				using (JsonDocument saved = JsonDocument.Parse(File.ReadAllText(Level1File)))
				{
					JsonElement level = saved.RootElement;
					Assert.Equal(1.51, farmRecord(level).GetProperty("x").GetDouble(), 3);
					Assert.Equal(20, level.GetProperty("startConditions").GetProperty("gold").GetInt32());
					Assert.Equal("Feed the village", level.GetProperty("levelName").GetString());
					Assert.Equal(1, level.GetProperty("triggers").GetArrayLength());
					Assert.Equal(9, level.GetProperty("spots").GetArrayLength());
				}
				Assert.True(GameContext.IsEditorRunning());
				Assert.Contains("window Data/Windows/EditorMainPanel", myGame.Screen());
				Assert.Equal(0, session.GetSelectionCount());
				Assert.Equal(1.51f, GameObject.Find("MA: farm").transform.position.x, 3);
				Assert.False(session.IsEditing());
			}
			finally
			{
				File.WriteAllBytes(Level1File, shipped);
			}

			// Exit without changes asks nothing: the level is played again outside the editor.
			myGame.Click("ExitButton");
			myGame.Frames(100);
			Assert.False(GameContext.IsEditorRunning());
			string after = myGame.Screen();
			Assert.DoesNotContain("EditorMainPanel", after);
			Assert.Contains("window Data/Levels/level001", after);
			Assert.Equal(1.5f, GameObject.Find("MA: farm").transform.position.x, 3);
			leaveEditor();
		}

		[Fact]
		public void TempLevelNumbersOutsideTheLevelsAreRefused()
		{
			// Without a level there is nothing to edit.
			myGame.GoToMainMenu();
			LevelEditor2 before = CheatCommands.GetEditorSession();
			CheatCommands.LoadTempLevel(1);
			myGame.Frames(10);
			Assert.Same(before, CheatCommands.GetEditorSession());
			Assert.False(GameContext.IsEditorRunning());

			// In a level, a number past the levels (2, no test levels) throws before anything changes.
			playLevel1();
			Assert.Throws<NullArgumentException>(() => CheatCommands.LoadTempLevel(3));
			Assert.Throws<NullArgumentException>(() => CheatCommands.LoadTempLevel(0));
			Assert.Same(before, CheatCommands.GetEditorSession());
			Assert.False(GameContext.IsEditorRunning());
			myGame.GoToMainMenu();
		}

		[Fact]
		public void EditorKeysNudgeFlipDeleteAndDropTheSelection()
		{
			try
			{
				LevelEditor2 session = openLevelEditor();
				EELevelObject level = (EELevelObject)LevelObject.getLevelObject();
				clickEntity("MA: farm");
				Entity farm = session.GetSelectedEntity();
				Assert.NotNull(farm);
				TransformComponent transform = transformOf(farm);

				session.HandleKeyDown(new KeyDownEvent(KeyCode.UpArrow));
				session.HandleKeyDown(new KeyDownEvent(KeyCode.LeftArrow));
				session.HandleKeyDown(new KeyDownEvent(KeyCode.LeftArrow));
				Assert.Equal(1.48f, transform.x, 3);
				Assert.Equal(-0.49f, transform.y, 3);

				// Home mirrors in x, End in y.
				session.HandleKeyDown(new KeyDownEvent(KeyCode.Home));
				Assert.Equal(-1f, transform.getScaleX());
				Assert.Equal(1f, transform.getScaleY());
				session.HandleKeyDown(new KeyDownEvent(KeyCode.End));
				Assert.Equal(-1f, transform.getScaleY());

				// Escape drops the selection; Delete then removes nothing.
				session.HandleKeyDown(new KeyDownEvent(KeyCode.Escape));
				Assert.Equal(0, session.GetSelectionCount());
				session.HandleKeyDown(new KeyDownEvent(KeyCode.Delete));
				Assert.Equal(3, level.getEntities(1).Count);

				// Delete removes a selected object from its layer and the scene.
				session.SelectEntity(farm);
				session.HandleKeyDown(new KeyDownEvent(KeyCode.Delete));
				myGame.Frames(2);
				Assert.Equal(2, level.getEntities(1).Count);
				Assert.DoesNotContain(farm, level.getEntities(1));
				Assert.Null(GameObject.Find("MA: farm"));
				Assert.Equal(0, session.GetSelectionCount());
			}
			finally
			{
				leaveEditor();
			}
		}

		[Fact]
		public void CtrlClickPlacesTheChosenObjectOnTheCurrentLayerOrAPathSpot()
		{
			try
			{
				LevelEditor2 session = openLevelEditor();
				EELevelObject level = (EELevelObject)LevelObject.getLevelObject();
				int spots = level.getSpots().GetCount();

				// The toolbar's lists choose what is placed: category "Editor" (after "Spots"), its
				// first animator.
				clickObject("CategoriesDropDownList/DropdownButton");
				myGame.Click("Item1");
				Assert.Equal("editorsample", session.editorHud.GetSelectedObject().String);
				ctrlClick(new Vector3(3f, 2f, 0f));
				Assert.Single(level.getEntities(0));
				Entity placed = level.getEntities(0)[0];
				Assert.Same(placed, session.GetSelectedEntity());
				Assert.Equal(3f, transformOf(placed).x, 2);
				Assert.Equal(2f, transformOf(placed).y, 2);
				Assert.True(session.IsEditing());

				// A spot type places a path spot, not a layer object.
				clickObject("CategoriesDropDownList/DropdownButton");
				myGame.Click("Item0");
				clickObject("ObjectsDropDownList/DropdownButton");
				clickObject("ObjectsDropDownList/Item1");
				Assert.Equal("spot1", session.editorHud.GetSelectedObject().String);
				ctrlClick(new Vector3(-3f, 2f, 0f));
				Assert.Equal(spots + 1, level.getSpots().GetCount());
				Assert.Single(level.getEntities(0));
				SpotHolder spot = level.getSpots().GetAt(spots).GetComponent<SpotHolder>(SpotHolder.TypeIndex);
				Assert.Equal(1, spot.spot.getType());
				Assert.Equal(-3f, spot.spot.transform.position.x, 2);

				// Without Ctrl a click on empty ground places nothing.
				EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(3f, -3f, 0f)));
				myGame.Frames(2);
				EngineLoop.SetMouseButton(0, true);
				myGame.Frames(1);
				EngineLoop.SetMouseButton(0, false);
				myGame.Frames(3);
				Assert.Single(level.getEntities(0));
				Assert.Equal(spots + 1, level.getSpots().GetCount());
			}
			finally
			{
				leaveEditor();
			}
		}

		[Fact]
		public void RenderingWindowAddsAHueRangeWhoseHueTheColorPickerSets()
		{
			try
			{
				openLevelEditor();
				myGame.Click("RenderingWindowCheckbox");
				myGame.Frames(3);
				clickEntity("MA: farm");
				myGame.Click("AddColoringButton");
				myGame.Frames(3);
				NISpinControl fromHue = GameObject.Find("FromHueSpinControl").GetComponent<NISpinControl>();
				Assert.Equal(0f, fromHue.getValue());

				// The picker opens over the editor windows on the range's hue; a little blue turns
				// it past red, and OK hands the hue back to the row.
				clickObject("FromColorPickerButton");
				Assert.StartsWith("window Data/Windows/ColorPickerWindow\n", myGame.Screen());
				ColorPickerWindow picker = Object.FindObjectOfType<ColorPickerWindow>();
				Assert.Equal(127.5f, picker.getChildByName<NISpinControl>("RedSpin").getValue());
				clickObject(picker.getChildByName("BlueSpin").transform.Find("UpButton").gameObject);
				clickObject(picker.getChildByName("OkButton").gameObject);
				Assert.DoesNotContain("ColorPickerWindow", myGame.Screen());
				Assert.Equal(359f, fromHue.getValue());
			}
			finally
			{
				leaveEditor();
			}
		}

		[Fact]
		public void HideButtonHidesTheEditorPanelsUntilTheShowButton()
		{
			try
			{
				openLevelEditor();
				myGame.Click("HideButton");
				myGame.Frames(10);
				string screen = myGame.Screen();
				Assert.DoesNotContain("EditorMainPanel", screen);
				Assert.DoesNotContain("EditorPropertiesWindow", screen);

				// The show button, left in the hide button's place, brings the panel back.
				myGame.Click("NIButton");
				myGame.Frames(10);
				screen = myGame.Screen();
				Assert.Contains("window Data/Windows/EditorMainPanel", screen);
				Assert.Contains("window Data/Windows/EditorPropertiesWindow", screen);
			}
			finally
			{
				leaveEditor();
			}
		}

		[Fact]
		public void LevelBorderBoxShowsTheLevelBorderOverTheHiddenLevelUIAndSavesItsState()
		{
			try
			{
				playLevel1();
				Assert.True(GameObject.Find("LevelMainUIWindow_LevelBorder/border1/part0") != null, myGame.Screen());
				CheatCommands.LoadTempLevel(1);
				myGame.Frames(60);
				NICheckbox box = GameObject.Find("ShowBorderCheckbox").GetComponent<NICheckbox>();
				for (int i = 0; i < 2; i++)
				{
					myGame.Click("ShowBorderCheckbox");
					myGame.Frames(5);
					Assert.Equal(box.isChecked(), GameObject.Find("LevelEditor_LevelBorder/border1/part0") != null);
					Assert.Equal(box.isChecked(), SettingsStorage.GetBool("ShowBorderInEditor", !box.isChecked()));
				}
			}
			finally
			{
				leaveEditor();
			}
		}

		[Fact]
		public void CompositeEditorOpensLoadsAnAnimationSavesItAndCloses()
		{
			byte[] shippedIndex = File.ReadAllBytes(AnimationIndexFile);
			bool hadCustomFolder = Directory.Exists(CustomAnimationFolder);
			string savedFile = CompositeAnimationEditor.BuildAnimationPath("savedcomposite");
			try
			{
				myGame.GoToMainMenu();
				GameContext.Windows.openWindow<SceneView>(SceneView.WindowPath);
				myGame.Frames(10);
				Assert.True(GameContext.IsEditorRunning());
				Assert.NotNull(CheatCommands.GetDebugSession());
				string screen = myGame.Screen();
				Assert.Contains("window Data/Windows/MAEditor", screen);
				Assert.Contains("Text: \"editorsample\"", screen);

				// Load makes the chosen animation the one part of a new composite.
				myGame.Click("LoadButton");
				myGame.Frames(10);
				screen = myGame.Screen();
				Assert.Contains("ItemText: \"idle0\"", screen);
				Assert.Contains("ItemText: \"run0\"", screen);
				Assert.Contains("ItemText: \"Main\"", screen);
				Assert.Contains("ItemText: \"editorsample\"", screen);
				Assert.Contains("FrameText: \"Frame 0\"", screen);

				myGame.Click("AddPartButton");
				myGame.Frames(5);
				myGame.Click("NextFrameButton");
				myGame.Frames(5);
				screen = myGame.Screen();
				Assert.Contains("ItemText: \"editorsample0\"", screen);
				Assert.Contains("FrameText: \"Frame 1\"", screen);

				// Save under the typed name: the file, the registry and the animation index.
				myGame.Click("NameField");
				EngineLoop.SetInputString(new string('\b', 20) + "savedcomposite");
				myGame.Frames(2);
				myGame.Click("SaveButton");
				myGame.Frames(5);
				Assert.True(File.Exists(savedFile));
				using (JsonDocument saved = JsonDocument.Parse(File.ReadAllText(savedFile)))
				{
					JsonElement composite = saved.RootElement.GetProperty("objects")[0];
					Assert.Equal("savedcomposite", composite.GetProperty("name").GetString());
					Assert.True(composite.GetProperty("composite").GetBoolean());
					Assert.Equal(2, composite.GetProperty("parts").GetArrayLength());
					Assert.Equal("editorsample0", composite.GetProperty("parts")[1].GetProperty("partName").GetString());
				}
				Assert.True(AnimatorRegistry.getJson(Str.create("savedcomposite")).getBool("composite", false));
				Assert.Contains("Animation/custom/savedcomposite", File.ReadAllText(AnimationIndexFile));

				// Loading again lists the animations anew, sorted by name: the saved composite too.
				myGame.Click("LoadButton");
				myGame.Frames(5);
				NIDropDownList animations = GameObject.Find("AnimationsList").GetComponent<NIDropDownList>();
				Assert.Equal("editorsample", animations.getItem(0).String);
				Assert.Equal("savedcomposite", animations.getItem(1).String);
				Assert.Contains("ItemText: \"Main\"", myGame.Screen());

				// Delete with two parts selected, the second with Shift held, removes both.
				myGame.Click("AddPartButton");
				myGame.Frames(5);
				clickPartRow("editorsample");
				EngineLoop.HoldKey(KeyCode.LeftShift);
				clickPartRow("editorsample0");
				EngineLoop.ReleaseKey(KeyCode.LeftShift);
				CheatCommands.GetDebugSession().HandleKeyDown(new KeyDownEvent(KeyCode.Delete));
				myGame.Frames(5);
				Assert.Equal(new[] { "Main" }, CheatCommands.GetDebugSession().GetPartNames().ConvertAll(name => name.String));

				// Close ends the session and goes back to the screen under the editor.
				myGame.Click("CloseButton");
				myGame.Frames(120);
				Assert.False(GameContext.IsEditorRunning());
				Assert.Null(CheatCommands.GetDebugSession());
				screen = myGame.Screen();
				Assert.DoesNotContain("MAEditor", screen);
				Assert.Contains("window Data/Windows/mainMenuStandard", screen);
			}
			finally
			{
				File.WriteAllBytes(AnimationIndexFile, shippedIndex);
				if (File.Exists(savedFile))
				{
					File.Delete(savedFile);
				}
				if (!hadCustomFolder && Directory.Exists(CustomAnimationFolder))
				{
					Directory.Delete(CustomAnimationFolder);
				}
				leaveEditor();
			}
		}

		[Fact]
		public void ImporterConvertsATexturePackerSheetAndListsItInTheIndex()
		{
			byte[] shippedIndex = File.ReadAllBytes(AnimationIndexFile);
			try
			{
				// Two 100 x 50 pixel frames of "sample_walk" side by side on a 200 x 50 sheet.
				Directory.CreateDirectory(ImportFolder);
				File.WriteAllText(ImportFolder + "/sheet.json", "{\"frames\": ["
					+ "{\"filename\": \"sample_walk/0.png\", \"frame\": {\"x\": 0, \"y\": 0, \"w\": 100, \"h\": 50}},"
					+ "{\"filename\": \"sample_walk/1.png\", \"frame\": {\"x\": 100, \"y\": 0, \"w\": 100, \"h\": 50}}],"
					+ "\"meta\": {\"size\": {\"w\": 200, \"h\": 50}}}");
				// A Lua sheet with LF line ends: an indented header right after the previous
				// sequence's info line, and a last value with a space but no comma after it.
				File.WriteAllText(ImportFolder + "/luasheet.lua", "texinfo = createTextureInfoEx('walk')\n"
					+ "{ dx=0, dy=0, w=100, h=50, u=0, v=0, cu=0.5, cv=1 }\n"
					+ "addTextureInfoExNodes(texinfo, nodes, frames, 12)\n"
					+ "  texinfo = createTextureInfoEx('run')\n"
					+ "{ dx=250, dy=0, w=100, h=50, u=0.5, v=0, cu=1, cv=1 }\n"
					+ "addTextureInfoExNodes(texinfo, nodes, frames, 24)\n");

				AnimatorImporter.importAnimation();

				using (JsonDocument converted = JsonDocument.Parse(File.ReadAllText(ImportFolder + "/sheetMA.txt")))
				{
					JsonElement animator = converted.RootElement.GetProperty("objects")[0];
					Assert.Equal("sample", animator.GetProperty("name").GetString());
					JsonElement walk = animator.GetProperty("sequences")[0];
					Assert.Equal("walk", walk.GetProperty("name").GetString());
					Assert.Equal(2, walk.GetProperty("frames").GetArrayLength());
					JsonElement second = walk.GetProperty("frames")[1];
					Assert.Equal(1.0, second.GetProperty("w").GetDouble(), 3);
					Assert.Equal(0.5, second.GetProperty("h").GetDouble(), 3);
					Assert.Equal(0.5, second.GetProperty("u").GetDouble(), 3);
					Assert.Equal(0.5, second.GetProperty("cu").GetDouble(), 3);
				}
				using (JsonDocument converted = JsonDocument.Parse(File.ReadAllText(ImportFolder + "/luasheetMA.txt")))
				{
					JsonElement sequences = converted.RootElement.GetProperty("objects")[0].GetProperty("sequences");
					Assert.Equal(2, sequences.GetArrayLength());
					Assert.Equal("walk", sequences[0].GetProperty("name").GetString());
					Assert.Equal("run", sequences[1].GetProperty("name").GetString());
					Assert.Equal(24, sequences[1].GetProperty("fps").GetInt32());
					Assert.Equal(2.5, sequences[1].GetProperty("frames")[0].GetProperty("px").GetDouble(), 3);
					Assert.Equal(1.0, sequences[0].GetProperty("frames")[0].GetProperty("cv").GetDouble(), 3);
				}
				string index = File.ReadAllText(AnimationIndexFile);
				Assert.Contains("Animation/importtest/sheet", index);
				Assert.Contains("Animation/editor/editor", index);
			}
			finally
			{
				File.WriteAllBytes(AnimationIndexFile, shippedIndex);
				if (Directory.Exists(ImportFolder))
				{
					Directory.Delete(ImportFolder, true);
				}
			}
		}
	}
}
