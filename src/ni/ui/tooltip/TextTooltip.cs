using ni.game.based;
using ni.game.based.text;

namespace ni.ui.tooltip
{
	/// <summary>
	/// A tooltip showing myText in the "TooltipText" text of its content, with the box resized
	/// to the text by resizeTooltip.
	/// </summary>
	public class TextTooltip : TooltipBase
	{
		protected string myText;
		protected TextObjectTMP myTextObject;

		protected override void onSetup(BaseObject tooltipOwner)
		{
			base.onSetup(tooltipOwner);
			prepareContent();
			myTextObject = getChildByName<TextObjectTMP>("TooltipText");
			if (myTextObject != null && !string.IsNullOrEmpty(myText))
			{
				myTextObject.setText(myText);
			}
			resizeTooltip();
		}

		/// <summary>
		/// Fits the box to the text; the plain text tooltip keeps the box as built.
		/// </summary>
		protected virtual void resizeTooltip()
		{
		}
	}
}
