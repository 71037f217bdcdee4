/*
 * Stores one orientation angle and converts between it and direction codes 0 to 7: the setters
 * take a code, a vector or a movement delta, and GetDirection maps the stored angle back to a code
 * through DirectionFromAngle.
 */
using App.Cheats;
using ni.ai.steering;

namespace App.Editor.Events
{
	public class CompassDirection : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(CompassDirection)).GetIndex();

		private float orientation = -1f;

		private static float angleOffset = 3.5342917f;

		private static float sectorScale = 1.2732395f;

		public override void Reset()
		{
			orientation = -1f;
		}

		public void SetDirection(int direction)
		{
			orientation = AngleFromDirection(direction);
		}

		public void SetFromVector(UnityEngine.Vector3 vector)
		{
		    orientation = SteeringVelocityUtils.vectorToOrientation(vector);
		}

		public void SetFromMovement(UnityEngine.Vector3 to, UnityEngine.Vector3 from)
		{
			UnityEngine.Vector3 delta = to - from;
			orientation = SteeringVelocityUtils.vectorToOrientation(delta);
		}

		public int GetDirection()
		{
			return DirectionFromAngle(orientation);
		}

		public static int DirectionFromAngle(float angle)
		{
			angle += angleOffset;
			// Shifts the angle, then scales and truncates it to pick a band. For example, angle 0
			// gives 3.5342917 × 1.2732395 ≈ 4.5, so band 4 and code 0, and the reset value -1
			// gives band 3 and code 7. Band 0, band 8 and above, and negative bands fall to 4.
			switch ((int)(angle * sectorScale))
			{
			case 1:
				return 5;
			case 2:
				return 6;
			case 3:
				return 7;
			case 4:
				return 0;
			case 5:
				return 1;
			case 6:
				return 2;
			case 7:
				return 3;
			default:
				return 4;
			}
		}

		public static float AngleFromDirection(int direction)
		{
			// Codes outside 1 to 7 get 0.2, the angle for code 0. Each angle maps back to its own
			// code through DirectionFromAngle; for example, 0.9 gives band 5 and code 1.
			switch (direction)
			{
			case 1:
				return 0.9f;
			case 2:
				return 1.6f;
			case 3:
				return 2.3f;
			case 4:
				return 3f;
			case 5:
				return -2.6f;
			case 6:
				return -1.2f;
			case 7:
				return -0.5f;
			default:
				return 0.2f;
			}
		}
	} 
}
