namespace Serialization.Values
{
	/// <summary>
	/// Base of the serializer a SerialField creates for its value type.
	/// </summary>
	public abstract class ValueSerializer
	{
	}
}
