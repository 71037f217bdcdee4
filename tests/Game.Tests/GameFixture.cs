using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Boots the game once per test process as the Player does: the working directory at the
	/// repository root (resources are read relative to it), saves under a temporary folder, the
	/// start scene built, then frames run until the start has settled.
	/// </summary>
	public class GameFixture
	{
		public const int BootFrames = 300;

		public readonly string BootScreen;

		public GameFixture()
		{
			string root = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(root, "Assets")))
			{
				root = Path.GetDirectoryName(root);
			}
			Directory.SetCurrentDirectory(root);

			string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(saves);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saves);

			Host.BuildStartScene();
			EngineLoop.RunFrames(BootFrames);
			BootScreen = Host.Screen();
		}

		public string Screen()
		{
			return Host.Screen();
		}

		public void Frames(int count)
		{
			EngineLoop.RunFrames(count);
		}

		public void Click(string name)
		{
			Assert.True(Host.Click(name, 0), "nothing to click named " + name);
		}

		/// <summary>
		/// Creates a player profile through the create-player window when none exists yet.
		/// </summary>
		public void EnsureProfile()
		{
			if (App.Jobs.GameContext.Stats.GetProfileCount() > 0)
			{
				return;
			}
			// The menu asks for a player when it opens without one.
			if (!Screen().Contains("window Data/Windows/createPlayerWindow"))
			{
				App.Jobs.GameContext.Events.fireEvent(new ni.game.gameresources.events.ActionEvent("GOTO_MENU"));
				Frames(120);
			}
			Click("NameEditBox");
			EngineLoop.SetInputString("Tester");
			Frames(2);
			Click("OkButton");
			Frames(60);
		}

		/// <summary>
		/// Back to the main menu as its GOTO_MENU action does, with a profile.
		/// </summary>
		public void GoToMainMenu()
		{
			EnsureProfile();
			App.Jobs.GameContext.Events.fireEvent(new ni.game.gameresources.events.ActionEvent("GOTO_MENU"));
			Frames(120);
			Assert.StartsWith("window Data/Windows/mainMenuStandard\n", Screen());
		}

		/// <summary>
		/// The player's hints option as the options window's checkbox sets it: the option and the
		/// tutorial scripts' state a level start and the pause give back.
		/// </summary>
		public void SetHints(bool showHints)
		{
			App.Jobs.GameContext.Stats.setBool("CURRENT_HINT_CHECKBOX_STATE", showHints);
			ni.ui.OptionsWindow.lastTutorialScriptsState = showHints;
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
