namespace App.Jobs
{
	/// <summary>
	/// The body of a JobChain: it reports by calling success or fail.
	/// </summary>
	public delegate void JobChainMethodProvider(JobChainArgsFunc success, JobChainArgsFunc fail);
}
