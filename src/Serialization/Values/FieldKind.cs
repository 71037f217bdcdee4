namespace Serialization.Values
{
	/// <summary>
	/// The value type of a SerialField.
	/// </summary>
	public enum FieldKind
	{
		String,
		Double,
		DateTime
	}
}
