/*
 * A parameterless job notice with no arguments and no result.
 */
namespace App.Jobs
{
	public delegate void JobCallback();
}
