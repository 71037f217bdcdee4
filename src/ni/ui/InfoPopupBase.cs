/*
 * Runs a hover-style popup with a stretchable background, a title and a content area. The sizes
 * come from a chain of layouts. initBackInfo and the indent setters must be called before
 * initialize, because createControls reads their fields. initialize creates the PopupTiming before
 * the controls. showPopup and hidePopup do not act directly: they queue callbacks on that timing
 * object. When the show callback runs, it refreshes the layout, clamps the position to the camera
 * and activates the popup.
 */
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.ui.alignment;
using ni.utils.str;

using UnityEngine;

using text = ni.game.based.text;

namespace ni.ui
{
	public class InfoPopupBase : NIContainer
	{
		private Str myBackTexture = null;

		/// <summary>
		/// When false, showPopup returns before anything is queued.
		/// </summary>
		protected bool myIsShowEnabled = true;

		protected Multiline myMultilineBack;

		protected float myHorizontalIndent = 0.32f;
		protected float myVerticalIndent = 0.28f;
		private PopupTiming myPopupTiming;

		protected NIContainer myContent;

		private readonly static Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");

		protected NITextContainer myTitleHolder;
		protected NIContainer myContentHolder;

		protected NIContainer topLeft;
		protected NIContainer contentMinSize;
		protected NIContainer rightBottom;

		private void updatePopupInfo()
		{
			myTitleHolder.applyAlignment();

			layout();
		}

		protected virtual void createControls()
		{
			// The 3×3 background has UV boundaries splitting the texture at 0.5 and 0.5
			// horizontally, and at 3/7 and 4/7 vertically.
			drawGizmos(Color.magenta);

			myMultilineBack = BaseObject.createObject<Multiline>();
			myMultilineBack.name = "myMultilineBack";
			myMultilineBack.setTexture(myBackTexture);
			myMultilineBack.size_x = 3;
			myMultilineBack.size_y = 3;
			myMultilineBack.myWidths = new float[] { 0.0f, 1.04f, 0.0f, 1.04f };
			myMultilineBack.myHeights = new float[] { 0.0f, 0.6f, 0.0f, 0.6f };

			myMultilineBack.myUVX = new float[] { 0.0f, 0.5f, 0.5f, 1.0f };
			myMultilineBack.myUVY = new float[] { 0.0f, 3 / 7.0f, 4 / 7.0f, 1.0f };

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
			addChild(myContentHolder, new Vector3(0.0f, 0.0f, -0.01f));

			rightBottom = BaseObject.createObject<NIContainer>();
			rightBottom.name = "rightBottom";
			rightBottom.setControlWidth(myHorizontalIndent);
			rightBottom.setControlHeight(myVerticalIndent);
			rightBottom.drawGizmos(Color.black);
			addChild(rightBottom);

			// The 1.44×0.72 container inside the content holder keeps the holder at least that
			// size when the content is smaller.
			contentMinSize = BaseObject.createObject<NIContainer>();
			contentMinSize.name = "contentMinSize";
			contentMinSize.setControlWidth(1.44f);
			contentMinSize.setControlHeight(0.72f);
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
			{
				text.TextObjectTMP title = myTitleHolder.Text;
				title.setFontStyle(str_TitleTextStyle);
				title.setTextAsIs("");
				title.drawGizmos(Color.red);
				myTitleHolder.initSize();
			}
			myContent.addChild(myTitleHolder);

			// The content is centred in its holder, and the title is anchored to the top of the
			// content.
			myContentHolder.addLayout(new CenterCenterLayout(myContent, myContentHolder, Anchor.CENTER, 0.0f, 0.0f));
			myContent.addLayout(new CenterTopLayout(myTitleHolder, myContent, Anchor.TOP, 0.0f, 0.0f));

			// Builds a diagonal chain: topLeft is pinned to this popup's top-left, the content
			// holder sits off topLeft's right-bottom, and rightBottom sits off the holder's. The
			// indents therefore pad the content on all sides.
			this.addLayout(new LeftTopLayout(topLeft, this, Anchor.TOP_LEFT, 0.0f, 0.0f));
			this.addLayout(new RightBottomLayout(myContentHolder, topLeft, Anchor.TOP_LEFT, 0.0f, 0.0f));
			this.addLayout(new RightBottomLayout(rightBottom, myContentHolder, Anchor.TOP_LEFT, 0.0f, 0.0f));
			// Added as a tail layout so the background takes this container's size as the layouts
			// above leave it.
			this.addTailLayout(new SameSizeAs(myMultilineBack, this, Anchor.TOP_LEFT, 0.0f, 0.0f));
		}

		public virtual void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
		{
			myPopupTiming = new PopupTiming(this, showTimeout, hideTimeout, showTweenDuration);

			// Calls setCalcVars(null) before the controls are created.
			setCalcVars(null);
			createControls();
		}

		public void initBackInfo(Str strTexture)
		{
			myBackTexture = strTexture;
		}

		public void setHorizontalIndent(float indent)
		{
			myHorizontalIndent = indent;
		}

		public void setVerticalIndent(float indent)
		{
			myVerticalIndent = indent;
		}

		/// <summary>
		/// Destroys the timing object and then requests a forced hide.
		/// </summary>
		protected void cleanUp()
		{
			myPopupTiming.destroy();
			hidePopup(true);
		}

		public virtual void showNow()
		{
			setActive(true);
		}

		public virtual void hideNow()
		{
			setActive(false);
		}

		public void enablePopup(bool isEnabled)
		{
			myIsShowEnabled = isEnabled;
		}

		private void _hidePopup()
		{
			hideNow();
		}

		public void hidePopup(bool forcedHide = false, int hideTimeOut = -1)
		{
			myPopupTiming.queueHidePopup(forcedHide, _hidePopup, hideTimeOut);
		}

		public void showPopup(Vector3 position = default(Vector3), int showTimeOut = -1)
		{
			if (!myIsShowEnabled)
			{
				return;
			}

			myPopupTiming.queueShowPopup(
			() =>
				{
					updatePopupInfo();

					// The position is clamped using the background's size. The popup's origin is
					// then set half a width left of the clamped x and half a height above the
					// clamped y. The same position goes into TransformDataComponent in world
					// space.
					float x = CameraUtils.getClampedX(position.x, myMultilineBack.getWindowWidth());
					float y = CameraUtils.getClampedY(position.y + myMultilineBack.getWindowHeight() / 2.0f, myMultilineBack.getWindowHeight());
					transform.position = new Vector3(
						x - myMultilineBack.getWindowWidth() / 2.0f,
						y + myMultilineBack.getWindowHeight() / 2.0f,
						position.z);
					TransformDataComponent.isLocalSpace = false;
					TransformDataComponent.setPosition(transform.position.x, transform.position.y, transform.position.z);

					showNow();
				},
			_hidePopup, showTimeOut, true);
		}
	}
}
