/*
 * An info popup with a bar-texture background and a title in a fixed font style. initialize
 * registers the background texture before the base initialization runs. setTexts writes the single
 * title line.
 */
using ni.ui;
using ni.ui.alignment;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{	
	public class BonusButtonInfoPopup : InfoPopupBase
	{
		static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");

		Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");

		protected override void createControls()
		{
			base.createControls();

			myTitleHolder.Text.setFontStyle(str_TitleTextStyle);
		}

		public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
		{
			initBackInfo(myBackTexture);

			base.initialize(showTimeout, hideTimeout, showTweenDuration);
		}

		public void setTexts(string text)
		{
			myTitleHolder.Text.setText(text, string.Empty);
		}
	}
}
