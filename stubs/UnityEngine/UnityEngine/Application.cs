// Stand-in for the Unity engine: Application, the editor's play mode on this machine.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised for every Debug.Log* call.</summary>
		public static event LogCallback logMessageReceived;

		public static bool isEditor => true;

		public static string productName => "Game";

		public static string companyName => "DefaultCompany";

		/// <summary>The project's Assets folder: Assets under the working directory.</summary>
		public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');

		/// <summary>As Unity's editor on Linux: $XDG_CONFIG_HOME (or ~/.config)/unity3d/company/product.</summary>
		public static string persistentDataPath
		{
			get
			{
				string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
				if (string.IsNullOrEmpty(config))
					config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
				return Path.Combine(config, "unity3d", companyName, productName).Replace('\\', '/');
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The editor ignores Quit; the request is noted for the host.</summary>
		public static void Quit() => EngineLoop.QuitRequested = true;

		/// <summary>Raises logMessageReceived; the stack trace is only taken when someone listens.</summary>
		internal static void RaiseLog(string condition, Func<string> stackTrace, LogType type) =>
			logMessageReceived?.Invoke(condition, stackTrace(), type);
	}
}
