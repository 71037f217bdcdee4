using System.Diagnostics;

namespace App.Cheats
{
	/// <summary>
	/// Stopwatch for work spread over a frame: Restart starts it again, GetElapsedSeconds reads the
	/// seconds since then, ReportSlowStep reports a step that ran too long.
	/// </summary>
	public class FrameBudget
	{
		private readonly string myName;
		private readonly Stopwatch myStopwatch = new Stopwatch();

		public FrameBudget(string name)
		{
			myName = name;
		}

		public void Restart()
		{
			myStopwatch.Reset();
			myStopwatch.Start();
		}

		public float GetElapsedSeconds()
		{
			return (float) myStopwatch.Elapsed.TotalSeconds;
		}

		public void ReportSlowStep(string stepName)
		{
			UnityEngine.Debug.LogWarning(myName + ": " + stepName + " took " + GetElapsedSeconds().ToString("0.000") + " s");
		}
	}
}
