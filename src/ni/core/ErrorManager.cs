/*
 * Collects reported exceptions in two lists. One holds every exception so far; the other holds
 * only new ones and is emptied by clearExceptions. In debug mode, each distinct exception text is
 * also mailed once.
 */
using System;
using System.Collections.Generic;

using Alignments;
using ni.utils.mail;

namespace ni.core
{
	public class ErrorManager
	{
		private List<Exception> myNewExceptions = new List<Exception>();
		private List<Exception> myAllExceptions = new List<Exception>();
		private HashSet<string> mySentExceptions = new HashSet<string>();

		public ErrorManager()
		{
		}

		public void registerException(Exception exception, string contextMessage = "")
		{
			myNewExceptions.Add(exception);
			myAllExceptions.Add(exception);

			if (AppConfig2.IsDebugMode())
			{
				// Message, stack trace and type together form the deduplication key. A repeat of
				// the same exception from the same stack is sent only once.
				string exceptionMessage = exception.Message + "\n" + exception.StackTrace + "\n" + exception.GetType() + "\n";
				if (! mySentExceptions.Contains(exceptionMessage))
				{
					MailSender.sendExceptionToDevelopers(exceptionMessage);
					mySentExceptions.Add(exceptionMessage);
				}
			}
		}


		public void addException(Exception exception, string contextMessage, string solution)
		{
			registerException(exception,contextMessage);
		}

		public List<Exception> getAllExceptions()
		{
			return myAllExceptions;
		}

		public List<Exception> getNewExceptions()
		{
			return myNewExceptions;
		}

		public void clearExceptions()
		{
			// Only the new list is emptied, so getAllExceptions still returns the full history.
			myNewExceptions.Clear();
		}

	}
}
