namespace Serialization.Values
{
	/// <summary>
	/// Serializer of a DateTime field.
	/// </summary>
	public class DateTimeSerializer : ValueSerializer
	{
	}
}
