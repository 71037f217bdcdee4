using UnityEngine;

namespace ni.animation.mesh
{
	/// <summary>
	/// One sprite-sheet frame: a quad of mySize with its pivot at the origin, and the atlas
	/// rectangle (myUV, myUVSize) it shows. vertices and uv hold the quad's four corners, in the
	/// order bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public class Frame
	{
		public Vector2 myPivot;
		public Vector2 mySize;
		public Vector2 myUV;
		public Vector2 myUVSize;
		public bool myRotated;

		public Vector3[] vertices = new Vector3[4];
		public Vector2[] uv = new Vector2[4];
	}
}
