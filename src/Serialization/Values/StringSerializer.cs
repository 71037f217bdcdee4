namespace Serialization.Values
{
	/// <summary>
	/// Serializer of a String field.
	/// </summary>
	public class StringSerializer : ValueSerializer
	{
	}
}
