using UnityEngine;

namespace ni.utils.draw
{
	public static class DrawUtils
	{
		/// <summary>
		/// A new object with a two-point line renderer from start to end.
		/// </summary>
		public static LineRenderer createLine(Vector3 start, Vector3 end, float startWidth, float endWidth)
		{
			GameObject lineObject = new GameObject("Line");
			LineRenderer line = lineObject.AddComponent<LineRenderer>();
			line.positionCount = 2;
			line.SetPosition(0, start);
			line.SetPosition(1, end);
			line.startWidth = startWidth;
			line.endWidth = endWidth;
			return line;
		}
	}
}
