/*
 * Builds a tooltip-style popup from a stretchable 3-by-3 background and a chain of containers. A
 * top-left spacer, the content holder and a bottom-right spacer are laid out one after another,
 * each anchored off the previous one. The background is then sized to match the popup as a tail
 * layout. initialize sets the background texture and the spacer indents before delegating to the
 * base class. setTexts fills the centred title and lays the whole chain out again so the popup
 * fits the new text.
 */
using ni.game.based;
using ni.game.based.text;
using ni.ui;
using ni.ui.alignment;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
    public class LockButtonInfoPopup : InfoPopupBase
    {
        private readonly Str myBackTexture = Str.create("Textures/ui/level/tip2a");

        private static readonly Str str_TitleTextStyle = Str.create("SegoeuibNormalBlack19_OutlineWhite");

        public LockButtonInfoPopup() : base()
        {
            
        }

        protected override void createControls()
        {
            drawGizmos(Color.magenta);

            // back - size 3-3
            myMultilineBack = BaseObject.createObject<Multiline>();
            myMultilineBack.name = "myMultilineBack";
            myMultilineBack.setTexture(myBackTexture);
            myMultilineBack.size_x = 3;
            myMultilineBack.size_y = 3;
            // Four entries per axis give the boundaries of three parts. In the UV arrays the two
            // horizontal cut points coincide at 0.5, so the middle column samples a zero-width
            // strip of the texture, while the vertical cuts split it into three real bands.
            myMultilineBack.myWidths = new float[] { 0f, 1.28f, 0f, 1.28f };
            myMultilineBack.myHeights = new float[] { 0f, 0.7f, 0.52f, 0.7f };
            myMultilineBack.myUVX = new float[] { 0f, 0.5f, 0.5f, 1f };
            myMultilineBack.myUVY = new float[] { 0f, 0.36458334f, 0.6354167f, 1f };
            // The mesh is rebuilt and modifications are applied before the background is added as
            // a child, so it enters the hierarchy with its final geometry.
            myMultilineBack.buildMesh();
            myMultilineBack.applyModifications();
            addChild(myMultilineBack, Vector3.zero, true);

            topLeft = BaseObject.createObject<NIContainer>();
            topLeft.name = "topLeft";
            topLeft.setControlWidth(myHorizontalIndent);//0.36f
            topLeft.setControlHeight(myVerticalIndent);//0.4f
            topLeft.drawGizmos(Color.black);
            addChild(topLeft);

            myContentHolder = BaseObject.createObject<NIContainer>();
            myContentHolder.name = "myContentHolder";
            myContentHolder.drawGizmos(Color.black);
            // Offset slightly along z from the background, so the content and the background do
            // not share the same depth.
            addChild(myContentHolder, new Vector3(0f, 0f, -0.01F));

            rightBottom = BaseObject.createObject<NIContainer>();
            rightBottom.name = "rightBottom";
            rightBottom.setControlWidth(myHorizontalIndent);//0.36f
            rightBottom.setControlHeight(myVerticalIndent);//0.4f
            rightBottom.drawGizmos(Color.black);
            addChild(rightBottom);

            // A fixed 1.84 by 1.12 child of the holder, placed beside myContent, so the holder
            // always contains a box of at least this size however short the title is.
            contentMinSize = BaseObject.createObject<NIContainer>();
            contentMinSize.name = "contentMinSize";
            contentMinSize.setControlWidth(1.84f);
            contentMinSize.setControlHeight(1.12f);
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
            TextObjectTMP textObject = myTitleHolder.Text;
            textObject.setFontStyle(str_TitleTextStyle);
            // The title starts empty; setTexts supplies the real text later.
            textObject.setTextAsIs(string.Empty);
            textObject.drawGizmos(Color.red);
            textObject.myFitToWidth = 125;
            myTitleHolder.initSize();
            myContent.addChild(myTitleHolder);

            // Inner layouts: the content is centred in its holder, and the title is pinned to the
            // top of the content.
            myContentHolder.addLayout(new CenterCenterLayout(myContent, myContentHolder, Anchor.CENTER));
            myContent.addLayout(new CenterTopLayout(myTitleHolder, myContent, Anchor.TOP));

            // Outer chain: topLeft sits at the popup's top-left corner, the content holder hangs
            // off topLeft's bottom-right, and rightBottom hangs off the holder. Together the two
            // spacers add one indent on every side of the content.
            addLayout(new LeftTopLayout(topLeft, this, Anchor.TOP_LEFT));
            addLayout(new RightBottomLayout(myContentHolder, topLeft, Anchor.TOP_LEFT));
            addLayout(new RightBottomLayout(rightBottom, myContentHolder, Anchor.TOP_LEFT));
            // As a tail layout it runs after the chain above, so the background takes the popup
            // size that the chain produced.
            addTailLayout(new SameSizeAs(myMultilineBack, this)); // Back to the last
        }

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            // The texture and both indents are set before base.initialize, so the base
            // initialization already sees the final values.
            initBackInfo(myBackTexture);
            setHorizontalIndent(0.36f);
            setVerticalIndent(0.4f);
            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }

        public void setTexts(string text)
        {
            // After the text is replaced, the centre alignment is reapplied and layout() reruns
            // the chain, because the title's size, and with it the popup's size, may have changed.
            myTitleHolder.Text.setText(text);
            myTitleHolder.Text.setAlignment(NITextAlignmentOptions.Center);
            myTitleHolder.applyAlignment();
            layout();
        }
    }
}
