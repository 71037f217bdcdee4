/*
 * Holds an angle and turns it into one of four direction codes, keeping the previous code when
 * CommitDirection is called.
 */
using App.Cheats;

namespace App.Editor.Events
{
	public class FacingState : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(FacingState)).GetIndex();

		public float angle = -1f;

		public int lastDirection = -1;

		public int currentDirection = 1;

		public override void Reset()
		{
			angle = -1f;
			lastDirection = -1;
			currentDirection = 1;
		}

		public void CommitDirection()
		{
			lastDirection = currentDirection;
		}

		public void UpdateDirection()
		{
			currentDirection = ComputeDirection();
		}

		/// <summary>
		/// For example, 1.0 gives 1, 2.0 gives 3 and -1 gives 7, while 0, exactly 1.5 and any angle
		/// at or below -1.5 all give 5.
		/// </summary>
		private int ComputeDirection()
		{
			if (angle > 0f && angle < 1.5)
			{
				return 1;
			}
			if (angle > 0f && angle > 1.5)
			{
				return 3;
			}
			if (angle < 0f && angle > -1.5)
			{
				return 7;
			}
			return 5;
		}
	} 
}
