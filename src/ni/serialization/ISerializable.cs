namespace ni.serialization
{
	/// <summary>
	/// An object that reads itself from a JsonSerializer.
	/// </summary>
	public interface ISerializable
	{
		void unSerialize(JsonSerializer serializer);
	}
}
