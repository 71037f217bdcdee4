/*
 * Builds the JSON object of one animator sequence: the constructor writes name and fps and opens
 * the frames array, and addFrame fills that array with one item per call.
 */
using ni.serialization;

namespace ni.animation
{
	/// <summary>
	/// One sequence of an animator definition: "name", "fps", "frames" and, for a composite,
	/// "compositeFrameCount".
	/// </summary>
	public class AnimatorSequenceSerializer
	{
		private readonly JsonSerializer mySerializer = new JsonSerializer();
		private readonly JsonSerializer.Array myFrames;

		public AnimatorSequenceSerializer(string name, int fps)
		{
			mySerializer.add("name", name);
			mySerializer.add("fps", fps);
			myFrames = mySerializer.addArray("frames");
		}

		public JsonSerializer Serializer
		{
			get { return mySerializer; }
		}

		public int FPS
		{
			// Read back from the JSON rather than kept in a field.
			get { return mySerializer.getInt("fps"); }
		}

		public JsonSerializer.Array Frames
		{
			get { return myFrames; }
		}

		public void setCompositeFrameCount(int count)
		{
			mySerializer.add("compositeFrameCount", count);
		}

		public void addFrame(AnimatorFrameSerializer frame)
		{
			// Frames stay in the order of the addFrame calls.
			frame.serialize(myFrames.addItem());
		}
	}
}
