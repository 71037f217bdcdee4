using App.Cheats;
using ni.serialization;
using ni.utils.str;

namespace ni.animation
{
	/// <summary>
	/// Writes an animator file (&lt;name&gt;MA.txt): "ver", "format" (the AnimatorType), "atlas"
	/// (the texture beside the file; empty means the file name without "MA") and "objects", the
	/// animator definitions.
	/// </summary>
	public class AnimatorSerializer
	{
		private readonly JsonSerializer mySerializer = new JsonSerializer();
		private readonly JsonSerializer.Array myObjects;

		public AnimatorSerializer(Str atlas, AnimatorType type)
		{
			mySerializer.add("ver", "1.0");
			mySerializer.add("format", type.ToString());
			mySerializer.add("atlas", atlas);
			myObjects = mySerializer.addArray("objects");
		}

		public JsonSerializer Serializer
		{
			get { return mySerializer; }
		}

		/// <summary>
		/// The definitions of a spline animator file, written straight as JSON.
		/// </summary>
		public JsonSerializer.Array Animations
		{
			get { return myObjects; }
		}

		public void addObject(AnimatorObjectSerializer animator)
		{
			myObjects.addItem(animator.Serializer);
		}

		public void writeToFile(string path, bool indented)
		{
			TextFile file = new TextFile(path);
			file.writeAllContent(indented ? mySerializer.serialize() : mySerializer.serializeWithoutIndent());
		}
	}
}
