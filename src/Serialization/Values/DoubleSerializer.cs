namespace Serialization.Values
{
	/// <summary>
	/// Serializer of a Double field.
	/// </summary>
	public class DoubleSerializer : ValueSerializer
	{
	}
}
