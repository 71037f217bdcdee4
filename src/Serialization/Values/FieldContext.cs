namespace Serialization.Values
{
	/// <summary>
	/// What a SerialField carries about where it is used; set and read through SetContext / GetContext.
	/// </summary>
	public class FieldContext
	{
	}
}
