namespace ni.events
{
	/// <summary>
	/// One registration with the EventRouter: unlisten stops delivery, listen resumes it.
	/// </summary>
	public interface IListenerHolder
	{
		void listen();

		void unlisten();
	}
}
