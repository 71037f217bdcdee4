/*
 * A lobby tooltip whose background and layout tree are built in code and which is drawn tilted.
 * createControls creates a 3x3 Multiline background and nested containers: a top-left spacer, the
 * content holder with a minimum-size box and the title, and a right-bottom spacer. These are
 * chained by layouts, and a tail layout sizes the background to the popup. initialize sets the
 * texture and the indents before the base initialization. setTexts centres the text and lays the
 * popup out again.
 */
using ni.game.based;
using ni.game.based.text;
using ni.ui;
using ni.ui.alignment;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
	public class LobbyInfoPopup : InfoPopupBase
	{
		static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldNormalDarkViolet30");

		Str myBackTexture = Str.create("Textures/ui/lobby/tip3_idle0");

		public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
		{
			initBackInfo(myBackTexture);

			// These indents set the sizes of the topLeft and rightBottom spacers in
			// createControls.
			setHorizontalIndent(0.36f);
			setVerticalIndent(0.4f);

			base.initialize(showTimeout, hideTimeout, showTweenDuration);
		}

		public void setTexts(string text)
		{
			myTitleHolder.Text.setText(text, string.Empty);
			myTitleHolder.Text.setAlignment(NITextAlignmentOptions.Center);
			myTitleHolder.applyAlignment();

			layout();
		}

		public override void layout()
		{
			// The rotation is cleared so the base layout works unrotated, and the 10 degree Z tilt
			// is put back afterwards.
			transform.localRotation = Quaternion.Euler(0, 0, 0);
			base.layout();
			transform.localRotation = Quaternion.Euler(0, 0, 10);
		}

		protected override void createControls()
		{
			drawGizmos(Color.magenta);

			myMultilineBack = BaseObject.createObject<Multiline>();
			myMultilineBack.name = "myMultilineBack";
			myMultilineBack.setTexture(myBackTexture);
			myMultilineBack.size_x = 3;
			myMultilineBack.size_y = 3;
			// Uses four width and height entries, with UV cuts at 0, 1/2, 1/2 and 1, which split
			// the texture into halves on each axis.
			myMultilineBack.myWidths = new float[] { 0, 1.68f, 0, 1.68f };
			myMultilineBack.myHeights = new float[] { 0, 0.76f, 0, 0.76f };
			myMultilineBack.myUVX = new float[] { 0, 1 / 2f, 1 / 2f, 1 };
			myMultilineBack.myUVY = new float[] { 0, 1 / 2f, 1 / 2f, 1 };
			myMultilineBack.buildMesh();
			myMultilineBack.applyModifications();
			addChild(myMultilineBack, Vector3.zero, true);


			topLeft = BaseObject.createObject<NIContainer>();
			topLeft.name = "topLeft";
			topLeft.setControlWidth(myHorizontalIndent);
			topLeft.setControlHeight(myVerticalIndent);
			topLeft.drawGizmos(Color.black);
			addChild(topLeft);

			myContentHolder = BaseObject.createObject<NIContainer>();
			myContentHolder.name = "myContentHolder";
			myContentHolder.drawGizmos(Color.black);
			addChild(myContentHolder, new Vector3(0, 0, -0.01f));

			rightBottom = BaseObject.createObject<NIContainer>();
			rightBottom.name = "rightBottom";
			rightBottom.setControlWidth(myHorizontalIndent);
			rightBottom.setControlHeight(myVerticalIndent);
			rightBottom.drawGizmos(Color.black);
			addChild(rightBottom);



			// A fixed box of 2.75 by 0.7 that sits in the content holder next to myContent.
			contentMinSize = BaseObject.createObject<NIContainer>();
			contentMinSize.name = "contentMinSize";
			contentMinSize.setControlWidth(2.75f);
			contentMinSize.setControlHeight(0.7f);
			contentMinSize.drawGizmos(Color.cyan);
			myContentHolder.addChild(contentMinSize);

			myContent = BaseObject.createObject<NIContainer>();
			myContent.name = "myContent";
			myContent.drawGizmos(Color.yellow);
			myContentHolder.addChild(myContent);

			myTitleHolder = BaseObject.createObject<NITextContainer>();
			myTitleHolder.name = "myTitleHolder";
			myTitleHolder.HeightStep = 0.36f;
			myTitleHolder.drawGizmos(Color.magenta);
			var text = myTitleHolder.Text;
			text.setFontStyle(str_TitleTextStyle);
			text.setTextAsIs(string.Empty);
			text.drawGizmos(Color.red);
			myTitleHolder.initSize();
			myContent.addChild(myTitleHolder);


			// myContent is centred in its holder, and the title is pinned to the top centre of
			// myContent.
			myContentHolder.addLayout(new CenterCenterLayout(myContent, myContentHolder, Anchor.CENTER));
			myContent.addLayout(new CenterTopLayout(myTitleHolder, myContent, Anchor.TOP));


			// The chain runs from topLeft at the popup's top-left, through the content holder hung
			// from topLeft, to rightBottom hung from the content holder. The background is then
			// matched to the popup's size as a tail layout.
			addLayout(new LeftTopLayout(topLeft, this, Anchor.TOP_LEFT));
			addLayout(new RightBottomLayout(myContentHolder, topLeft, Anchor.TOP_LEFT));
			addLayout(new RightBottomLayout(rightBottom, myContentHolder, Anchor.TOP_LEFT));

			addTailLayout(new SameSizeAs(myMultilineBack, this, Anchor.TOP_LEFT));
		}
	}
}
