/*
 * Tooltip window that shows one block of text on a stretchable background. setText fills the text,
 * resizes the middle part of the background to fit it and centres the text inside. getSize reports
 * the resulting background size, which callers use for placement, so it is meaningful only after
 * setText.
 */
using Effects;
using ni.ui;
using UnityEngine;
using ni.game.based.text;

namespace egypt.ui
{
	public class FaceTutorialPopup : UIWindowBase
	{
		private Multiline myMultilineBack;

		private TextObjectTMP myText;

		//---------------------------------------------------------------
		//   Constructor
		//---------------------------------------------------------------

		public FaceTutorialPopup() : base()
		{
		}

		//---------------------------------------------------------------
		//   On Created
		//---------------------------------------------------------------

		protected override void onCreated()
		{
			base.onCreated();

			myMultilineBack = getChildByName<Multiline>("MultilineBack");
			myText = getChildByName<TextObjectTMP>("Text");
		}
		
		public void setText(string text)
		{
			myText.setText(text, string.Empty);

			setBackSizeAndTextPosition();
		}

		public Vector2 getSize()
		{
			return new Vector2(myMultilineBack.getWindowWidth(), myMultilineBack.getWindowHeight());
		}

		private void setBackSizeAndTextPosition()
		{
			// Part 2 grows by as much as the text exceeds 1.9 units, never below zero: text width
			// 3.0 gives 1.1, and width 1.5 gives 0.
			float windowWidth = Mathf.Max(0f, myText.getTextWidth() - 1.9f);
			myMultilineBack.setPartWidth(2, windowWidth);

			float windowHeight = Mathf.Max(0f, myText.getTextHeight() - 1f);
			myMultilineBack.setPartHeight(2, windowHeight);

			// The sizes are read back just below, so the changes are applied before measuring.
			myMultilineBack.applyModifications();

			// The text is centred horizontally on the background. It sits vertically at half the
			// background height below the origin, raised by 0.22.
			float x = myMultilineBack.getWindowWidth() / 2f;
			myText.transform.localPosition = PositionUtils.WithX(myText.transform.localPosition, x);
			myText.TransformDataComponent.x = x;

			float y = -myMultilineBack.getWindowHeight() / 2f + 0.22f;
			myText.transform.localPosition = PositionUtils.WithY(myText.transform.localPosition, y);
			myText.TransformDataComponent.y = y;
		}
	}
}
