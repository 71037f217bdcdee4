using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Debug and cheat mode as the studio's developers turn them on: the Player started in a
	/// folder of its own whose copy of the game data has DebugMode and CheatMode true in
	/// sysConfig (the booted test game reads the shipped sysConfig once), fed a script, with its
	/// own saves folder.
	/// </summary>
	[Collection("Game")]
	public class DebugTests
	{
		private const string NewPlayer = "frames 300\nclick NameEditBox\ntype Tester\nframes 2\nclick OkButton\nframes 60\n";

		private static string repositoryRoot()
		{
			string root = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(root, "Assets")))
			{
				root = Path.GetDirectoryName(root);
			}
			return root;
		}

		private static void copyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			}
			foreach (string folder in Directory.GetDirectories(from))
			{
				copyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
			}
		}

		/// <summary>
		/// Runs the Player on the script with both modes on; gives what it printed and calls check
		/// with the saves folder (XDG_CONFIG_HOME/Egypt) before the folders are deleted.
		/// </summary>
		private static string play(string script, Action<string> check = null)
		{
			string folder = Path.Combine(Path.GetTempPath(), "debug-tests-" + Guid.NewGuid().ToString("N"));
			try
			{
				copyFolder(Path.Combine(repositoryRoot(), "Assets"), Path.Combine(folder, "Assets"));
				string sysConfig = Path.Combine(folder, "Assets/Resources/Common/Config/sysConfig.txt");
				string config = File.ReadAllText(sysConfig);
				config = Regex.Replace(config, "\"DebugMode\": \\w+", "\"DebugMode\": true");
				config = Regex.Replace(config, "\"CheatMode\": \\w+", "\"CheatMode\": true");
				config = Regex.Replace(config, "\"SourceFolder\": \"[^\"]*\"", "\"SourceFolder\": \"DebugTests" + Guid.NewGuid().ToString("N") + "\"");
				File.WriteAllText(sysConfig, config);
				string saves = Path.Combine(folder, "xdg");
				Directory.CreateDirectory(Path.Combine(saves, "Egypt"));
				File.WriteAllText(Path.Combine(folder, "script.txt"), script);

				ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "Player.exe" : "Player"), "script.txt");
				start.WorkingDirectory = folder;
				start.Environment["XDG_CONFIG_HOME"] = saves;
				start.RedirectStandardOutput = true;
				start.RedirectStandardError = true;
				using (Process player = Process.Start(start))
				{
					Task<string> error = player.StandardError.ReadToEndAsync();
					string output = player.StandardOutput.ReadToEnd();
					Assert.True(player.WaitForExit(120000), "the Player did not stop");
					Assert.True(player.ExitCode == 0, output + error.Result);
					Assert.Equal(string.Empty, error.Result);
					if (check != null)
					{
						check(Path.Combine(saves, "Egypt"));
					}
					return output;
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void CheatKeyAddsResourcesInALevel()
		{
			string output = play(NewPlayer
				+ "click NewbieModeButton\nframes 150\n"
				+ "click Data_Windows_ComicsScreen\nframes 20\nclick Data_Windows_ComicsScreen\nframes 20\nclick Data_Windows_ComicsScreen\nframes 120\n"
				+ "click PlayLevelButton1\nframes 160\nclick Data_Windows_DialogScreen\nframes 70\nclick Data_Windows_DialogScreen\nframes 70\n"
				+ "click StartButton\nframes 60\nscreen\nkey F2\nframes 10\n");

			// F2 is cheat.addResources: 1000 more of each resource.
			int before = output.IndexOf("gold: \"20\"", StringComparison.Ordinal);
			Assert.True(before >= 0, output);
			Assert.True(output.IndexOf("gold: \"1020\"", before, StringComparison.Ordinal) > before, output);
		}

		[Fact]
		public void DebugSettingsCheckboxIsSavedToDebugConfig()
		{
			string output = play(NewPlayer + "key F1\nframes 30\nclick ShowTutorialsCheckbox\nframes 10\n", saves =>
			{
				Assert.Contains("AlwaysShowTutorials=True", File.ReadAllText(Path.Combine(saves, "editor/settings.txt")));
			});
			Assert.StartsWith("window Data/Windows/CheatPropertiesWindow\n", output);
		}
	}
}
