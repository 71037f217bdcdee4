/*
 * Supplies a float on each call; WorkComponent's job speed defaults to one.
 */
namespace App.Jobs
{
	public delegate float FloatGetter();
}
