namespace ni.serialization
{
	/// <summary>
	/// Marks a serializer that ISerializable objects read from and write to (JsonSerializer).
	/// </summary>
	public interface ISerializer
	{
	}
}
