using Alignments;
using App.Jobs;
using ni.game.based.ui;

namespace ni.ui
{
	/// <summary>
	/// Asks for a new player's name in "NameEditBox" (at most MaxPlayerNameLength characters),
	/// which takes the typing as soon as the window opens.
	/// "OkButton" adds the player, makes it the current one and closes; an empty name is not
	/// taken. An optional "CancelButton" closes without adding.
	/// </summary>
	public class CreatePlayerWindow : UIWindowBase
	{
		private NIEditBox myNameEditBox;
		private NIButtonMesh myOkButton;

		protected override void onCreated()
		{
			base.onCreated();
			myNameEditBox = getChildByName<NIEditBox>("NameEditBox");
			if (AppConfig2.GetMaxPlayerNameLength() > 0)
			{
				myNameEditBox.setMaxLength(AppConfig2.GetMaxPlayerNameLength());
			}
			myNameEditBox.focus();

			myOkButton = getChildByName<NIButtonMesh>("OkButton");
			myOkButton.addListener(delegate { createPlayer(); });

			NIButtonMesh cancelButton = getChildByName<NIButtonMesh>("CancelButton");
			if (cancelButton != null)
			{
				cancelButton.addListener(delegate { destroy(); });
			}
		}

		private void createPlayer()
		{
			string name = myNameEditBox.getValue().Trim();
			if (name.Length == 0)
			{
				// The button blocks itself after a click; it is freed to try again.
				myOkButton.setEnabled(true);
				return;
			}
			int index = GameContext.Stats.AddProfile(name);
			GameContext.Stats.SetCurrentProfileIndex(index);
			destroy();
		}
	}
}
