using System;

namespace App.Jobs
{
	/// <summary>
	/// What a JobProcessor or JobScheduler does with an exception it catches.
	/// </summary>
	public class JobHooks
	{
		private readonly Action<Exception> myExceptionHandler;

		public JobHooks(Action<Exception> exceptionHandler)
		{
			myExceptionHandler = exceptionHandler;
		}

		public void OnException(Exception exception)
		{
			myExceptionHandler(exception);
		}
	}
}
