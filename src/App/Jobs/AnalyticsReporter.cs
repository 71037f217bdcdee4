namespace App.Jobs
{
	/// <summary>
	/// Stand-in for the outside analytics service (GameContext.Analytics): the game sends it
	/// nothing yet, and this build has no analytics server, so it holds nothing and reports
	/// nothing.
	/// </summary>
	public class AnalyticsReporter
	{
		public AnalyticsReporter()
		{
		}
	}
}
