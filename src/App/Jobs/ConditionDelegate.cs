/*
 * A parameterless test that answers true or false when called.
 */
namespace App.Jobs
{
	public delegate bool ConditionDelegate();
}
