namespace Serialization.Values
{
	/// <summary>
	/// Base of the converter a SerialField creates for its value type.
	/// </summary>
	public abstract class ValueConverter
	{
	}
}
