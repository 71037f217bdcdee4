namespace App.Cheats
{
	/// <summary>
	/// Gate of a CommandQueue: while A() answers true, finishing and cancelling entities is
	/// deferred until the queue is flushed.
	/// </summary>
	public interface a
	{
		bool A();
	}
}
