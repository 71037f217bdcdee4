/*
 * Drives a simple message window with a head text and an info text. If an OK_button child exists,
 * clicking it calls the optional closed delegate and then destroys the window.
 */
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using App.Jobs;

using UnityEngine;
using text = ni.game.based.text;

namespace ni.ui
{
	public class InfoWindow : UIWindowBase
	{
		private Callback myClosedDelegate;

		protected override void onCreated()
		{
			base.onCreated();

			NIButtonMesh okButton = getChildByName<NIButtonMesh>("OK_button");
			if (okButton != null)
			{
				// The delegate runs before destroy(), so it can still reach the window.
				okButton.addListener(btn =>
						{
							if (myClosedDelegate != null)
							{
								myClosedDelegate();
							}
							destroy();
						}
				);
			}
		}

		public void setHeadText(string text)
		{
			setText("headText", text, string.Empty);
		}

		public void setInfoText(string text)
		{
			setText("infoText", text, string.Empty);
		}

		public void setClosedDelegate(Callback closedDelegate)
		{
			myClosedDelegate = closedDelegate;
		}
	}
}
