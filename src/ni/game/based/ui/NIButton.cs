using Alignments;
using App.Jobs;

namespace ni.game.based.ui
{
	/// <summary>
	/// Sprite button that plays the default click sound when pressed.
	/// </summary>
	public class NIButton : NIButtonBase
	{
		protected override void onBeforeClick()
		{
			base.onBeforeClick();
			GameContext.SceneRouter.playSound(AppConfig2.GetDefaultButtonClickSound().String);
		}
	}
}
