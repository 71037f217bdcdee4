namespace App.Cheats
{
	/// <summary>
	/// Gate of a CommandQueue: while IsUpdating() answers true, finishing and cancelling entities is
	/// deferred until the queue is flushed.
	/// </summary>
	public interface IUpdateGate
	{
		bool IsUpdating();
	}
}
