/*
 * Fills the level start window from the current EgyptLevel: a localized level-number title, an
 * optional description title and text, the level icon and up to four task lines. The start button
 * only hides the window. onCreated caches the text objects and the layout gap that initialize uses
 * to keep the description below a title of any height.
 */
using UnityEngine;

using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.utils.str;
using ni.utils.math;
using ni.ui;
using Effects;
using App.Jobs;

namespace egypt.ui
{
	public class LevelStartWindow : UIWindowBase
	{
		private TextObjectTMP myDescriptionTitle;
		private TextObjectTMP myDescriptionText;
		private Vector3 myDescriptionTextPosition;
		private NIButtonMesh myStartButton;
		/// <summary>
		/// Vertical gap between the bottom of the title and the description, measured once from the
		/// layout.
		/// </summary>
		private float myHeigthBetweenLines;

		protected override void onCreated()
		{
			base.onCreated();

			myDescriptionTitle = getChildByName<TextObjectTMP>("DescriptionTitle");
			myDescriptionText = getChildByName<TextObjectTMP>("DescriptionText");
			myDescriptionTextPosition = myDescriptionText.transform.localPosition;
			myHeigthBetweenLines = myDescriptionTitle.transform.localPosition.y - myDescriptionTitle.getTextHeight() - myDescriptionTextPosition.y;

			myStartButton = getChildByName<NIButtonMesh>("StartButton");
			if (myStartButton != null)
			{
				myStartButton.addListener((b) => {
					hideNow ();
				});
			}
		}

		public void initialize ()
		{
			var ld = (LevelObject.getLevelObject () as EgyptLevel);
			if (ld != null)
			{
				myStartButton.setEnabled(true);

				setTextAsIs("Title", string.Format(GameContext.Platform.Localize (Str.create("%level_number%")), ld.getLevelNum().ToString()));

				var message = ld.getLevelWindowTitle();
				if(!string.IsNullOrEmpty(message))
					myDescriptionTitle.setText(message);

				var requiredwValueText = ld.getLevelWindowDescription();
				if(!string.IsNullOrEmpty(requiredwValueText))
					myDescriptionText.setText(requiredwValueText);

				// Keeps the layout gap after the title text changes. With title y 2, height 0.5
				// and text y 1.2, the gap is 0.3, so a title height of 1 puts the text at 0.7.
				myDescriptionText.transform.localPosition = PositionUtils.WithY(myDescriptionTextPosition, myDescriptionTitle.transform.localPosition.y - myDescriptionTitle.getTextHeight() - myHeigthBetweenLines);

				Str level_icon = EgyptUIHelper.getlevelIcon(ld);
				MeshAnimatorObject icon = getChildByName<MeshAnimatorObject>("Icon");
				if (icon!=null)
				{
					icon.setMesh(level_icon);
				}

				int ctasks = ld.getTasksCount();
				// Only rows 0 to 3 exist, so tasks past the fourth are not shown, and rows beyond
				// the task count are hidden. A name containing {0} gets the first sub-condition's
				// value as an integer.
				for (int i = 0; i < 4; ++i)
				{
					var title = getChildByName<TextObjectTMP>("TaskText" + i);
					var i_icon = getChildByName<MeshAnimatorObject>("TaskIcon" + i);
					if (i < ctasks)
					{
						Task t = ld.getTask (i);
						string tit = GameContext.Platform.Localize (t.getLocalizedName ());
						if (tit.Contains ("{0}"))
							title.setText (string.Format (tit, StringUtils.formatAsInt (t.getSubCondition (0).getValue ())));
						else
							title.setText (tit);
					}
					title.setActive (i < ctasks);
					i_icon.setActive(i < ctasks);
				}
			}
		}
	}
}
