/*
 * A parameterless handler with no result, called when its hook fires.
 */
namespace App.Jobs
{
	public delegate void HookHandler();
}
