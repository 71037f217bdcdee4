using ni.game.based;
using ni.serialization;

namespace ni.animation
{
	/// <summary>
	/// One part of a composite animator: "name" (the animator it shows), "partName" and
	/// "partType".
	/// </summary>
	public class AnimatorPartSerializer
	{
		private readonly JsonSerializer mySerializer = new JsonSerializer();

		public AnimatorPartSerializer(string name, string partName, PartTypeEnum partType)
		{
			mySerializer.add("name", name);
			mySerializer.add("partName", partName);
			mySerializer.add("partType", partType.ToString());
		}

		public JsonSerializer Serializer
		{
			get { return mySerializer; }
		}
	}
}
