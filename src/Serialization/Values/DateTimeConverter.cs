namespace Serialization.Values
{
	/// <summary>
	/// Converter of a DateTime field.
	/// </summary>
	public class DateTimeConverter : ValueConverter
	{
	}
}
