namespace App.Jobs
{
	/// <summary>
	/// The success and fail reports a JobChain body calls, each taking an argument and context.
	/// </summary>
	public delegate object JobChainArgsFunc(object arg, JobContext context);
}
