namespace Serialization.Values
{
	/// <summary>
	/// The layout of a record whose fields are SerialFields.
	/// </summary>
	public class RecordSchema
	{
	}
}
