/*
 * Info window that shows arbitrary text and resizes its multiline frame to fit it.
 */
using Effects;
using ni.game.based;
using ni.game.based.text;
using ni.ui;

namespace App.DebugTools
{
	public class InfoWindow2 : UIWindowBase
	{
		private Multiline infoMultiline;
		private TextObjectTMP infoText;

		protected override void onCreated()
		{
			base.onCreated();
			infoMultiline = getChildByName<Multiline>( "InfoMultiline" );
			infoText = getChildByName<TextObjectTMP>( "InfoText" );
		}
		
		public void SetInfoText( string text )
		{
			if ( infoText != null )
			{
				infoText.setTextAsIs( text );	
				if ( infoMultiline != null )
				{
					// The text height becomes the height of part 2. The text is then placed at
					// minus half the new window height, and the frame at the full height plus
					// 0.32. For example, a height of 4 puts the text at y -2 and the frame at
					// 4.32.
					var boundingBox = infoText.getBounds();
					infoMultiline.setPartHeight( 2, boundingBox.size.y );
					infoMultiline.applyModifications();
					PositionUtils.SetLocalPositionY( infoText.transform, -infoMultiline.getWindowHeight() / 2 );
					PositionUtils.SetLocalPositionY( infoMultiline.transform,  infoMultiline.getWindowHeight() + 0.32f );
				}
			}
		}
	}
}
