using App.Jobs;

namespace App.Editor.Events
{
	/// <summary>
	/// An animated object that a stop request can wait for: it is asked to finish its current
	/// cycle and calls back once stopped.
	/// </summary>
	public interface IAnimatable
	{
		bool isActive();

		bool _sys_stopFinalization(Callback endOfAnimation);
	}
}
