using UnityEngine;

namespace ni.ai.steering
{
	public static class SteeringVelocityUtils
	{
		/// <summary>
		/// The heading of a vector in the x/y plane, in radians from +x counter-clockwise, in
		/// -π..π; z is ignored.
		/// </summary>
		public static float vectorToOrientation(Vector3 vector)
		{
			return Mathf.Atan2(vector.y, vector.x);
		}
	}
}
