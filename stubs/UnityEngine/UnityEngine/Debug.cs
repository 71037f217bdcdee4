// Stand-in for the Unity engine: Debug, one line a message on standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static ILogger unityLogger { get; } = new Logger();

		public static void Log(object message) => unityLogger.Log(LogType.Log, message);
		public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
		public static void LogError(object message) => unityLogger.Log(LogType.Error, message);

		public static void LogException(Exception exception)
		{
			if (!unityLogger.logEnabled) return;
			string text = exception.GetType().FullName + ": " + exception.Message;
			Console.Error.WriteLine(text);
			Application.RaiseLog(text, () => exception.StackTrace ?? string.Empty, LogType.Exception);
		}
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
		void Log(LogType logType, object message);
	}

	/// <summary>Writes each message as one line to standard error and raises Application.logMessageReceived.</summary>
	public class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;

		public void Log(LogType logType, object message)
		{
			if (!logEnabled) return;
			string text = message == null ? "Null" : message.ToString();
			string prefix = logType == LogType.Log ? string.Empty : logType + ": ";
			// Line breaks in the message become spaces on standard error, unlike Unity's log,
			// which keeps multi-line messages. The text passed on to logMessageReceived keeps
			// them.
			Console.Error.WriteLine(prefix + text.Replace('\n', ' '));
			Application.RaiseLog(text, () => Environment.StackTrace, logType);
		}
	}
}
