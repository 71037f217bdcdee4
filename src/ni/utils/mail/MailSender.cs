using UnityEngine;

namespace ni.utils.mail
{
	/// <summary>
	/// Stand-in for the mail service that sent exception reports to the developers: no such
	/// service is available here, so nothing is sent. The report is written to the log instead.
	/// </summary>
	public static class MailSender
	{
		public static void sendExceptionToDevelopers(string report)
		{
			Debug.LogWarning("Exception report not mailed (no mail service):\n" + report);
		}
	}
}
