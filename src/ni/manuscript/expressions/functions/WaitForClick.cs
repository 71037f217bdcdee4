using App.Jobs;
using UnityEngine;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "waitForClick": done at the first left click made after the command
	/// started, while isWaitingAllowed is set.
	/// </summary>
	public class WaitForClick : BinaryFunctionExpression
	{
		/// <summary>
		/// Cleared while the pointer is over a control whose click must not count, such as the
		/// tutorial box's hide-tutorials checkbox.
		/// </summary>
		public static bool isWaitingAllowed = true;

		private int myStartFrame = -1;

		public WaitForClick()
			: base("waitForClick")
		{
		}

		protected WaitForClick(string name)
			: base(name)
		{
		}

		public override IManuscriptExpression create()
		{
			return new WaitForClick();
		}

		/// <summary>
		/// The frame the wait starts in never counts, so a click that ended an earlier command
		/// does not end this one too.
		/// </summary>
		public override bool execute(Manuscript script, float deltaTime)
		{
			if (myStartFrame < 0)
			{
				myStartFrame = Time.frameCount;
				return false;
			}
			if (Time.frameCount > myStartFrame && isWaitingAllowed && GameContext.Windows.isLBClicked())
			{
				myStartFrame = -1;
				return true;
			}
			return false;
		}
	}
}
