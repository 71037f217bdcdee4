/*
 * Checks the first screen after boot: the text dump must list the create-player window before the
 * main menu window, each expected menu button after the menu's entry, and no debug-map button.
 */
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class StartTests
	{
		private readonly GameFixture myGame;

		public StartTests(GameFixture game)
		{
			myGame = game;
		}

		[Fact]
		public void StartShowsMainMenuWithCreatePlayerWindowOverIt()
		{
			string screen = myGame.BootScreen;
			int createPlayer = screen.IndexOf("window Data/Windows/createPlayerWindow");
			int mainMenu = screen.IndexOf("window Data/Windows/mainMenuStandard");

			Assert.True(createPlayer >= 0, screen);
			Assert.True(mainMenu > createPlayer, screen);
			foreach (string button in new[] { "NewbieModeButton", "ExpertModeButton", "RelaxModeButton", "OptionsButton", "AchievesButton", "AuthorsButton", "ChangePlayerButton", "ExitButton" })
			{
				// The two-space indent and newline make each check match a whole button entry
				// line.
				Assert.Contains("  " + button + "\n", screen.Substring(mainMenu));
			}
			Assert.DoesNotContain("DebugMapButton", screen);
		}
	}
}
