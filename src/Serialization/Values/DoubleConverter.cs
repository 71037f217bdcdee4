namespace Serialization.Values
{
	/// <summary>
	/// Converter of a Double field.
	/// </summary>
	public class DoubleConverter : ValueConverter
	{
	}
}
