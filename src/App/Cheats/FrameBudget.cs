using System.Diagnostics;

namespace App.Cheats
{
	/// <summary>
	/// Stopwatch for work spread over a frame: A() restarts it, B() reads the seconds since then,
	/// A(name) reports a step that ran too long.
	/// </summary>
	public class FrameBudget
	{
		private readonly string myName;
		private readonly Stopwatch myStopwatch = new Stopwatch();

		public FrameBudget(string name)
		{
			myName = name;
		}

		public void A()
		{
			myStopwatch.Reset();
			myStopwatch.Start();
		}

		public float B()
		{
			return (float) myStopwatch.Elapsed.TotalSeconds;
		}

		public void A(string stepName)
		{
			UnityEngine.Debug.LogWarning(myName + ": " + stepName + " took " + B().ToString("0.000") + " s");
		}
	}
}
