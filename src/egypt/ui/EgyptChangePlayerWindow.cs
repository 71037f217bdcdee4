using System.Collections.Generic;
using Alignments;
using App.Jobs;
using ni.core;
using ni.events;
using ni.game.based.ui;
using ni.ui;
using ScreenEvents;

namespace egypt.ui
{
	/// <summary>
	/// Lists the players on the checkboxes "Player0".."Player&lt;n&gt;" (name in each "Text"),
	/// the current one checked. "OkButton" switches to the checked player and closes;
	/// "NewPlayerButton" opens the create player window (closed when MaxPlayerProfilesNumber
	/// players exist); "DeleteButton" asks through the delete player window and removes the
	/// checked player. The back button closes without a change.
	/// </summary>
	public class EgyptChangePlayerWindow : UIWindowBase
	{
		private readonly List<NICheckboxMesh> myPlayerCheckboxes = new List<NICheckboxMesh>();
		private int mySelectedIndex;
		private NIButtonMesh myNewPlayerButton;

		protected override void onCreated()
		{
			base.onCreated();

			for (NICheckboxMesh checkbox = getChildByName<NICheckboxMesh>("Player0"); checkbox != null; checkbox = getChildByName<NICheckboxMesh>("Player" + myPlayerCheckboxes.Count))
			{
				int index = myPlayerCheckboxes.Count;
				checkbox.addListener(delegate { select(index); });
				myPlayerCheckboxes.Add(checkbox);
			}

			getChildByName<NIButtonMesh>("OkButton").addListener(delegate
			{
				if (mySelectedIndex < GameContext.Stats.GetProfileCount())
				{
					BaseBootManager.tryToChangePlayer(mySelectedIndex);
				}
				destroy();
			});

			myNewPlayerButton = getChildByName<NIButtonMesh>("NewPlayerButton");
			myNewPlayerButton.addListener(delegate
			{
				CreatePlayerWindow createWindow = GameContext.Windows.openWindowWithFog<CreatePlayerWindow>(AppConfig2.GetCreatePlayerWindowPath1(), WindowType.System);
				createWindow.addDestroyHandler(delegate { refresh(mySelectedIndex); });
			});

			getChildByName<NIButtonMesh>("DeleteButton").addListener(delegate(NIButtonBaseMesh button)
			{
				ConfirmationWindowMesh confirmation = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetDeletePlayerWindowPath(), WindowType.System);
				confirmation.setActionDelegate(delegate
				{
					deleteSelectedPlayer();
				});
				confirmation.addDestroyHandler(delegate { button.setEnabled(true); });
			});

			// A player created from here becomes the current one; the list shows it.
			listenEvents<IntValueEvent>(delegate { refresh(GameContext.Stats.getPlayerName()); });

			refresh(GameContext.Stats.IsUserDataLoaded() ? GameContext.Stats.getPlayerName() : 0);
		}

		private void deleteSelectedPlayer()
		{
			if (mySelectedIndex >= GameContext.Stats.GetProfileCount())
			{
				return;
			}
			bool wasCurrent = GameContext.Stats.IsUserDataLoaded() && GameContext.Stats.getPlayerName() == mySelectedIndex;
			GameContext.Stats.RemoveProfileAt(mySelectedIndex);
			if (wasCurrent || GameContext.Stats.GetProfileCount() == 0)
			{
				// Without a current player the first one is loaded, or a new one is asked for.
				BaseBootManager.tryToChangePlayer(0);
			}
			refresh(0);
		}

		private void refresh(int selectedIndex)
		{
			int count = GameContext.Stats.GetProfileCount();
			for (int i = 0; i < myPlayerCheckboxes.Count; i++)
			{
				NICheckboxMesh checkbox = myPlayerCheckboxes[i];
				checkbox.setActive(i < count);
				if (i < count)
				{
					checkbox.setTextAsIs("Text", GameContext.Stats.GetProfileName(i));
				}
			}
			myNewPlayerButton.setEnabled(count < AppConfig2.GetMaxPlayerProfilesNumber());
			select(selectedIndex);
		}

		private void select(int index)
		{
			mySelectedIndex = index;
			for (int i = 0; i < myPlayerCheckboxes.Count; i++)
			{
				myPlayerCheckboxes[i].setChecked(i == index);
			}
		}
	}
}
