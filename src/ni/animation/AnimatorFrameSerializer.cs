using ni.serialization;

namespace ni.animation
{
	/// <summary>
	/// One frame: pivot (px, py) and size (w, h) in world units, and the atlas rectangle (u, v,
	/// cu, cv) as fractions of the texture; R marks a sprite stored turned by 90 degrees.
	/// </summary>
	public class AnimatorFrameSerializer
	{
		public float PX;
		public float PY;
		public float W;
		public float H;
		public float U;
		public float V;
		public float CU;
		public float CV;
		public bool R;

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("px", PX);
			serializer.add("py", PY);
			serializer.add("w", W);
			serializer.add("h", H);
			serializer.add("u", U);
			serializer.add("v", V);
			serializer.add("cu", CU);
			serializer.add("cv", CV);
			if (R)
			{
				serializer.add("r", 1);
			}
		}
	}
}
