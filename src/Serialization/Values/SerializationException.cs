namespace Serialization.Values
{
	/// <summary>
	/// Stored data that cannot be read back as a value.
	/// </summary>
	public class SerializationException : System.Exception
	{
		public SerializationException(string message) : base(message)
		{
		}
	}
}
