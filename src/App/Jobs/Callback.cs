/*
 * A parameterless notice; IAnimatable receives one to call once its animation stops.
 */
namespace App.Jobs
{
	public delegate void Callback();
}
