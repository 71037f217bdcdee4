/*
 * Sets up a level-select map. Each level button gets its state from its name, the first not-passed
 * level and saved stars. The first click on any button locks them all. Subclasses provide the
 * open, locked and current icons, and each defaults to Str.Empty.
 */
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.utils.str;
using UnityEngine;
using Alignments;
using App.Jobs;

namespace ni.ui
{
	public class MapWindow : UIWindowBase
	{
		protected virtual Str mapIconOpen
		{
			get
			{
				return Str.Empty;
			}
		}

		protected virtual Str mapIconLocked
		{
			get
			{
				return Str.Empty;
			}
		}

		protected virtual Str mapIconCurrent
		{
			get
			{
				return Str.Empty;
			}
		}

		protected int myFirstNotPassedLevel = 0;

		protected bool myIsPlayButtonPressed = false;

		protected override void onCreated()
		{
			base.onCreated();

			LogicHelper.setTutorialsPermissions();
		}

		protected virtual void setLevelButtonState(NIButtonMesh b, int levelToPlay)
		{
			b.setBlockRepeatedClick(true);

			// The level number is the name from character 15 onward. Substring throws if the name
			// is shorter than that. If parsing fails, value stays 0 and the button is left
			// untouched.
			string sendIndex = b.name.Substring(15);
			int value = 0;
			int.TryParse(sendIndex, out value);

			if (value > 0)
			{
				if (value == levelToPlay)
				{
					b.setMesh(mapIconCurrent);
					setStars(b, value);
				}
				else if ((value <= myFirstNotPassedLevel) || (AppConfig2.IsDebugMode() && AppConfig2.IsCheatMode()))
				{
					setStars(b, value);
				}
				else
				{
					b.setMesh(mapIconLocked);
					b.setEnabled(false);
				}

				b.addListener((btn) =>
						{
							// The first click locks every button. A later click clears that
							// button's BUTTON_ACTION.
							if (myIsPlayButtonPressed)
							{
								b.BUTTON_ACTION = "";
							}
							else
							{
								myIsPlayButtonPressed = true;
								lockAllButtons();
							}
						}
				);
			}
		}

		protected void setStars(NIButtonBaseMesh button, int levelNum)
		{
			int stars = GameContext.Stats.getInt(GameContext.GetCurrentGameplayMode() + "_STARS_LEVEL_" + levelNum);
			// Picks the icon by star count plus one. For example, 2 stars gives "gmico3".
			button.setMesh(Str.create("gmico" + (stars + 1)));
		}

		protected void lockAllButtons()
		{
			this.forEachChildren<NIButtonMesh>(child =>
						{
							NIButtonMesh button = (NIButtonMesh)child;
							button.setEnabled(false);
							button.clearOnHoverEnterDelegate();
							return true;
						}, true
						);
		}
	}
}
