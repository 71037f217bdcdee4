/*
 * Shows a tutorial tooltip loaded from a window layout file: it displays the caller's text, grows
 * to fit it and places itself next to a target point on screen. The setters only store values, and
 * onSetup reads them, so they only take effect if called before setup. onSetup finds the named
 * children and restores the hide-hints checkbox from saved stats. It then resizes the box to the
 * text and moves the icons and the click-to-continue text so they keep their offsets from the
 * resized edges. Last, it places the box and plays a popup effect. The box goes on the line from
 * the target toward the camera corner farthest from it, clamped inside the camera.
 */
namespace ni.game.tutorial
{
	public class TutorialBox : ni.ui.tooltip.TooltipBase
	{
		/// <summary>
		/// The same path names the created control and is the file its layout is loaded from.
		/// </summary>
		static readonly ni.utils.str.Str strTutorialBoxPath = ni.utils.str.Str.create ("Data/Windows/Tutorial");

		protected string myText;
		UnityEngine.Vector3 myHelpIconPos = new UnityEngine.Vector3 ();
		bool myIsShowMouseIcon = true;

		ni.game.based.text.TextObjectTMP myTutorialText;
		ni.game.based.ui.NICheckboxMesh myHideTutorialsCheckbox;
		ni.game.based.MeshAnimatorObject myHelpIcon;
		ni.game.based.MeshAnimatorObject myMouseIcon;

		UnityEngine.Vector2 myTargetPosition = UnityEngine.Vector2.zero;

		ni.game.based.text.TextObjectTMP myClickToContinueText;
		UnityEngine.Vector3 myClickToContinueTextPosition;
		Effects.Tween myClickToContinueTextTween;
		/// <summary>
		/// Kept as width − x and height + y, so the text can be placed again at the same distance
		/// from the right and bottom edges after a resize.
		/// </summary>
		UnityEngine.Vector2 myClickToContinueTextOffsetFromRightBottomCorner;

		/// <summary>
		/// How far from the target point the box centre is placed, measured toward the farthest
		/// camera corner.
		/// </summary>
		float myTargetToBoxDistance;

		protected override ni.game.based.BaseObject getContent ()
		{
			var ui = App.Jobs.GameContext.Windows.createAsControl<ni.ui.UIWindowBaseObject> (strTutorialBoxPath.String);
			ui.loadFromFile (strTutorialBoxPath);
			return ui;
		}

		protected override void onCreated ()
		{
			base.onCreated ();

			registerForUpdates ();
			// The text-colour tween is added to TweenManager in onSetup, so it is taken out again
			// when the box is destroyed.
			addDestroyHandler (delegate {Effects.TweenManager.Remove (myClickToContinueTextTween);});
		}

		public void setBoxText (string text)
		{
			myText = text;
		}

		public void setTargetDistance (float distance)
		{
			myTargetToBoxDistance = distance;
		}

		public void setTargetPosition (UnityEngine.Vector2 position)
		{
			myTargetPosition = position;
		}

		public void setShowMouseIcon (bool isVisible)
		{
			myIsShowMouseIcon = isVisible;
		}

		protected override void onSetup (ni.game.based.BaseObject tooltipOwner)
		{
			myHideTutorialsCheckbox = this.getChildByName<ni.game.based.ui.NICheckboxMesh> ("HideTutorialsCheckbox");
			if (myHideTutorialsCheckbox != null)
			{
				// The checkbox means hide, so it is shown as the inverse of the stored show-hints
				// flag, which falls back to AppConfig2.IsShowHints when nothing is stored.
				myHideTutorialsCheckbox.setChecked (!App.Jobs.GameContext.Stats.getBool ("CURRENT_HINT_CHECKBOX_STATE", Alignments.AppConfig2.IsShowHints ()));
				myHideTutorialsCheckbox.addListener (delegate(ni.game.based.ui.NIButtonBaseMesh btn)
				{
					// Each click stores the inverted state and saves stats straight away.
					App.Jobs.GameContext.Stats.setBool ("CURRENT_HINT_CHECKBOX_STATE", !myHideTutorialsCheckbox.isChecked ());
					App.Jobs.GameContext.Stats.Save (false);
				});
				myHideTutorialsCheckbox.addOnHoverEnterDelegate(()=>{ni.manuscript.expressions.functions.WaitForClick.isWaitingAllowed = false;});
				myHideTutorialsCheckbox.addOnHoverLeaveDelegate(()=>{ni.manuscript.expressions.functions.WaitForClick.isWaitingAllowed = true;});
				// Registers the checkbox with the fog screen without the glow tween;
				// TutorialManager.addObject uses the fog window, so the fog screen must be open
				// here.
				TutorialManager.addObject (myHideTutorialsCheckbox.getEntity (), false);
			}

			myHelpIcon = this.getChildByName<ni.game.based.MeshAnimatorObject> ("HelpIcon");
			if (myHelpIcon != null)
			{
				// The layout position is kept so the help icon is always placed from this base,
				// not from an earlier shifted position.
				myHelpIconPos = myHelpIcon.transform.localPosition;
			}

			myMouseIcon = this.getChildByName<ni.game.based.MeshAnimatorObject> ("MouseIcon");
			float distanceFromMouseIconRightToWindowRight = 0;
			float distanceFromMouseIconTopToWindowTop = 0;
			if (myMouseIcon != null)
			{
				myMouseIcon.setActive (myIsShowMouseIcon);
				// Measured before the resize, so the icon keeps its offset from the right and
				// bottom edges: width 6 and x 5 give 1, so after growing to width 8 it moves to x
				// 7.
				distanceFromMouseIconRightToWindowRight = getWindowWidth () - myMouseIcon.transform.localPosition.x;
				distanceFromMouseIconTopToWindowTop = (getWindowHeight () + myMouseIcon.transform.localPosition.y);
			}

			myClickToContinueText = this.getChildByName<ni.game.based.text.TextObjectTMP> ("ClickToContinueText");
			// This child is used without a null check, so the layout must contain
			// ClickToContinueText.
			myClickToContinueTextPosition = myClickToContinueText.transform.localPosition;
			myClickToContinueTextOffsetFromRightBottomCorner = new UnityEngine.Vector2 (getWindowWidth () - myClickToContinueTextPosition.x, getWindowHeight () + myClickToContinueTextPosition.y);

			myClickToContinueText.setActive (myIsShowMouseIcon);
			if (myIsShowMouseIcon)
			{
				// The tween is created only once and reused, but it is added to TweenManager on
				// every setup while the mouse icon is shown.
				if (myClickToContinueTextTween == null)
				{
					myClickToContinueTextTween = (
						Effects.EffectFactory.TextColorEffect (myClickToContinueText, false, 1f, null)
					);
				}
				Effects.TweenManager.Add (myClickToContinueTextTween);
			}

			ni.ui.Multiline box = getTooltipMainWindow ();

			myTutorialText = this.getChildByName<ni.game.based.text.TextObjectTMP> ("TutorialText");
			// Without a text child, non-empty text or a main window, the box keeps its layout size
			// and the text is left unset.
			if (myTutorialText != null && !string.IsNullOrEmpty (myText) && box != null)
			{
				var pos = myTutorialText.transform.localPosition;
				myTutorialText.setText (myText, string.Empty);
				resizeBox ();
				// For a box with three height parts, the text is shifted by −1.86 through
				// getShiftedUpBy, relative to its position before setText.
				if (box.getPartHeightCount () == 3)
				{
					myTutorialText.transform.localPosition = Effects.PositionUtils.getShiftedUpBy (pos, -1.86f);
				}
			}

			if (myHelpIcon != null)
			{
				// Offset by −height/2 + 0.65 from the layout position: a height of 4 gives −1.35.
				myHelpIcon.transform.localPosition = Effects.PositionUtils.getShiftedUpBy (myHelpIconPos, -getWindowHeight () / 2f + 0.65f);
			}

			if (myMouseIcon != null)
			{
				// Restores the icon's right and bottom offsets: an offset of 0.5 and a new height
				// of 4 give y = −3.5. In this branch the click-to-continue text keeps its layout
				// position.
				myMouseIcon.transform.localPosition = new UnityEngine.Vector3 (getWindowWidth () - distanceFromMouseIconRightToWindowRight, distanceFromMouseIconTopToWindowTop - getWindowHeight (), myMouseIcon.transform.localPosition.z);
			}
			else
			{
				myClickToContinueText.transform.localPosition = new UnityEngine.Vector3 (getWindowWidth () - myClickToContinueTextOffsetFromRightBottomCorner.x, myClickToContinueTextOffsetFromRightBottomCorner.y - getWindowHeight (), myClickToContinueTextPosition.z);
			}

			// Must run after the resize, because the clamping and the corner conversion use the
			// new window size.
			setBoxPosition ();

			Effects.TweenEffects.ShowPopup (getTooltipMainWindow (), box.transform.localPosition, null);
		}

		/// <summary>
		/// Sets part 2 of a three-part box from the text size: width max(textWidth − 2, 3.5), so a
		/// text width of 7 gives 5 and one of 4 gives 3.5; height max(textHeight − 1.02, 0).
		/// Changes are applied only when a part was set.
		/// </summary>
		void resizeBox ()
		{
			ni.ui.Multiline box = getTooltipMainWindow ();

			bool flag = false;
			if (box.getPartWidthCount () == 3)
			{
				box.setPartWidth (2, UnityEngine.Mathf.Max (myTutorialText.getTextWidth () - 2f, 3.5f));
				flag = true;
			}
			if (box.getPartHeightCount () == 3)
			{
				box.setPartHeight (2, UnityEngine.Mathf.Max (myTutorialText.getTextHeight () - 1.02f, 0f));
				flag = true;
			}
			if (flag)
			{
				applyModifications ();
			}
		}

		/// <summary>
		/// Example: camera x −10..10 and y −5..5, target (8,4), distance 3: the farthest corner is
		/// (−10,−5), the unit direction is about (−0.894,−0.447), and the centre lands near
		/// (5.32,2.66) before clamping.
		/// </summary>
		protected void setBoxPosition ()
		{
			UnityEngine.Vector2 boxFarestCorner = getOutermostPoint (myTargetPosition);
			UnityEngine.Vector2 windowPos = myTargetPosition + (boxFarestCorner - myTargetPosition).normalized * myTargetToBoxDistance;
			setBoxPosition (windowPos.x, windowPos.y);
		}

		/// <summary>
		/// Returns the camera corner farthest from target. The comparison is strict and starts at
		/// 0, so on a tie the earlier corner wins; a target at the camera centre gets (minX,minY).
		/// </summary>
		UnityEngine.Vector2 getOutermostPoint (UnityEngine.Vector2 target)
		{
			UnityEngine.Vector2[] cameraCorners = new UnityEngine.Vector2[]
			{
				new UnityEngine.Vector2 (ni.camera.CameraUtils.getMinX (), ni.camera.CameraUtils.getMinY ()),
				new UnityEngine.Vector2 (ni.camera.CameraUtils.getMinX (), ni.camera.CameraUtils.getMaxY ()),
				new UnityEngine.Vector2 (ni.camera.CameraUtils.getMaxX (), ni.camera.CameraUtils.getMinY ()),
				new UnityEngine.Vector2 (ni.camera.CameraUtils.getMaxX (), ni.camera.CameraUtils.getMaxY ())
			};
			UnityEngine.Vector2 result = cameraCorners [0];
			float maxSqrDistance = 0f;
			for (int i = 0; i < cameraCorners.Length; i++)
			{
				float sqrDistance = (target - cameraCorners[i]).sqrMagnitude;
				if (sqrDistance > maxSqrDistance)
				{
					maxSqrDistance = sqrDistance;
					result = cameraCorners [i];
				}
			}
			return result;
		}

		/// <summary>
		/// Clamps the centre so the whole box stays in the camera, then turns it into the top-left
		/// transform position (x − w/2, y + h/2), rounded to 2 digits and keeping z: with width 6
		/// and minX −10, x is clamped to at least −7, giving position x −10.
		/// </summary>
		void setBoxPosition (float x, float y)
		{
			x = (float)UnityEngine.Mathf.Clamp (x, ni.camera.CameraUtils.getMinX () + getWindowWidth () / 2f, ni.camera.CameraUtils.getMaxX () - getWindowWidth () / 2f);
			y = (float)UnityEngine.Mathf.Clamp (y, ni.camera.CameraUtils.getMinY () + getWindowHeight () / 2f, ni.camera.CameraUtils.getMaxY () - getWindowHeight () / 2f);
			var vector = transform.position;
			transform.position = new UnityEngine.Vector3 ((float)ni.utils.math.NIMathUtils.roundXdigits (x - getWindowWidth () / 2f, 2),
				(float)ni.utils.math.NIMathUtils.roundXdigits (y + getWindowHeight () / 2f, 2), vector.z);
		}
	}
}
