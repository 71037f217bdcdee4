using Alignments;
using App.Jobs;

namespace ni.game.based.ui
{
	/// <summary>
	/// Sprite checkbox: frames 0-3 are the unchecked states and 4-7 the checked ones. A press
	/// flips the check before the click reaches the listeners, so they read the new state.
	/// </summary>
	public class NICheckbox : NIButtonBase
	{
		private bool myChecked;

		protected override int getFrameCount()
		{
			return 8;
		}

		protected override int getStateFrame()
		{
			return base.getStateFrame() + (myChecked ? 4 : 0);
		}

		public void setChecked(bool isChecked)
		{
			myChecked = isChecked;
			updateFrame();
		}

		public bool isChecked()
		{
			return myChecked;
		}

		protected override void onBeforeClick()
		{
			setChecked(!myChecked);
			GameContext.SceneRouter.playSound(AppConfig2.GetDefaultCheckboxClickSound());
		}
	}
}
