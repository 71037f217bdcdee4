/*
 * A handler taking a step's result as an untyped object, returning nothing.
 */
namespace App.Jobs
{
	public delegate void ActionStepDelegate(object result);
}
