namespace Serialization.Values
{
	/// <summary>
	/// Converter of a String field.
	/// </summary>
	public class StringConverter : ValueConverter
	{
	}
}
