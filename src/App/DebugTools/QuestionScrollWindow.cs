/*
 * Drives a quest-style scroll window through its life: a small scroll flies in and waits, a click
 * expands it into a large scroll showing a message and resource icons, and a second click applies
 * the resource amounts and flies it away. PlayAppearAnimation runs the entry tweens and, when they
 * end, sets canClick. onMouseUp then sizes the large scroll to the text and calls ShowBigScroll,
 * whose last tween registers the click listener for OnClickToClose. OnClickToClose adds each
 * stored amount to the matching game variable and calls HideBigScroll, which clears the static
 * IsClosing and destroys the window. SetCalcVars must run before the closing click, because
 * OnClickToClose iterates calcVars.
 */
using System.Collections.Generic;
using ni.utils.calc;
using ni.game.based;
using ni.utils.str;
using ni.game.gameresources.events;
using ni.utils.math;
using ni.camera;
using ni.events;
using ni.ui;
using ScreenEvents;
using App.Cheats;
using App.Jobs;
using UnityEngine;
using Effects;
using ni.game.logic;
using egypt;
using ni.game.based.text;

namespace App.DebugTools
{
	public class QuestionScrollWindow : ni.ui.UIWindowBaseObject
	{
		/// <summary>
		/// Copied into messageText only inside onMouseUp, so changing it later has no effect on an
		/// already opened scroll.
		/// </summary>
		public string MessageText;
		/// <summary>
		/// Final local Y of the fly-in; the last fly step moves Y linearly from 1 to this value.
		/// </summary>
		public float TargetY;

		/// <summary>
		/// Null until SetCalcVars is called; each entry's name selects a game variable and its
		/// value is the amount added on close.
		/// </summary>
		private List<CalcVarBase> calcVars;

		public MeshAnimatorObject QuestionScroll;
		private MeshAnimatorObject lightScroll;
		private MeshAnimatorObject lightGlow;

		/// <summary>
		/// Filled once in onCreated with every DisplayObject under bigScroll (Unity's
		/// GetComponentsInChildren includes the object itself), so the whole scroll can be faded as
		/// one.
		/// </summary>
		private List<DisplayObject> bigScrollParts = new List<DisplayObject> ();

		private Multiline bigScroll;
		private Multiline bigScroll2;

		private TextObjectTMP messageText;
		private TextObjectTMP titleLabel;

		private NIContainer resourcesPlaceHolder;

		/// <summary>
		/// Items are chained: each item after the first is a child of the one before it, so only
		/// item 0 is parented to bigScroll and moving it moves the whole row.
		/// </summary>
		private List<IconAndValueItem> resourceItems = new List<IconAndValueItem> ();

		/// <summary>
		/// Static, so it is shared by every instance: set by the opening click and cleared only
		/// when the hide fade completes, which keeps any other scroll from opening in between.
		/// </summary>
		public static bool IsClosing = false;

		/// <summary>
		/// False until the appear animation finishes, and set back to false by the first click so
		/// the opening runs once.
		/// </summary>
		private bool canClick = false;

		/// <summary>
		/// Set when the large scroll is fully shown; unlistened on the first close click so further
		/// clicks do not apply the amounts again.
		/// </summary>
		private IListenerHolder clickListener;

		private TextObjectTMP clickToContinueText;
		private Tween clickToContinueTween;

		protected override void onCreated ()
		{
			base.onCreated ();
			QuestionScroll = getChildByName<MeshAnimatorObject> ("questionScroll");
			lightScroll = getChildByName<MeshAnimatorObject> ("lightScroll");
			lightGlow = getChildByName<MeshAnimatorObject> ("light");

			bigScroll = getChildByName<Multiline> ("bigScroll");
			bigScroll.setWindowEventsHandler (this);
			bigScroll.gameObject.GetComponent<Collider> ().enabled = false;
			if (bigScroll != null) {
				// The large scroll starts hidden; ShowBigScroll's swap step activates it.
				bigScroll.setActive (false);
				DisplayObject[] objs = bigScroll.gameObject.GetComponentsInChildren<DisplayObject> ();
				foreach (DisplayObject obj in objs) {
					bigScrollParts.Add (obj);
				}
			}

			bigScroll2 = getChildByName<Multiline> ("bigScroll2");
			bigScroll2.setWindowEventsHandler (this);
			bigScroll2.gameObject.GetComponent<Collider> ().enabled = false;

			messageText = getChildByName<TextObjectTMP> ("messageGodBoxText");
			titleLabel = getChildByName<TextObjectTMP> ("label");

			clickToContinueText = getChildByName<TextObjectTMP> ("ClickToContinueText");

			resourcesPlaceHolder = getChildByName<NIContainer> ("ResourcesPlaceHolder");

			QuestionScroll.setWindowEventsHandler (this);

			// The window's own collider is the one registered for hover.
			registerHoverCollider (gameObject.GetComponent<Collider> ());
		}

		private void OnClickToClose (MouseClickEvent e)
		{
			// Unlistening first makes this handler run only once per open scroll.
			clickListener.unlisten ();

			HideBigScroll ();

			for (int i = 0; i < calcVars.Count; i++) {
				Str name = calcVars [i].getName ();
				// A name is looked up in GameLogic first and only falls back to GameplayLogic when
				// GameLogic has no such variable.
				CalcVarBase variable = GameContext.GameLogic.getVariable (name);
				if (variable == null) {
					variable = GameContext.GameplayLogic.getVariable (name);
				}

				// Adds rather than replaces: a variable at 10 with a stored amount of 5 becomes
				// 15, computed as floats on both sides.
				float value = TypeConvert.asFloat (variable.getValue ()) + TypeConvert.asFloat(calcVars[i].getValue());

				variable.setValue (value);
			}
		}

		public void SetCalcVars (List<CalcVarBase> vars)
		{
			calcVars = vars;
			if (vars.Count > 0) {
				float totalWidth = 0;
				for (int i = 0; i < vars.Count; i++) {
					// The displayed value is converted to int, while the close step adds the value
					// as a float.
					IconAndValueItem item = IconAndValueItem.Create(LogicHelper.getIconName (vars [i].getName ()), TypeConvert.asInt (vars[i].getValue()));
					if (i > 0) {
						// Each new item sits just right of the previous one, at x equal to that
						// item's width, and slightly forward on z.
						resourceItems [i - 1].addChild (item, new Vector3 (resourceItems [i - 1].GetWidth (), 0, -0.21f), false);
						totalWidth += item.GetWidth ();
					} else {
						totalWidth += item.GetWidth ();
					}
					resourceItems.Add (item);
				}

				// The row is centred on the placeholder: with widths 1, 1.2 and 0.8 the total is
				// 3, so a placeholder at x 0.5 places item 0 at x -1.0. An empty list adds no
				// items and skips this.
				Vector3 placeHolderPosition = resourcesPlaceHolder.transform.localPosition;

				bigScroll.addChild (resourceItems [0], new Vector3 (NIMathUtils.truncate2digits (placeHolderPosition.x - totalWidth / 2f), placeHolderPosition.y, placeHolderPosition.z), false);
			}
		}

		protected override void onMouseUp (bool flag = false)
		{
			// Both guards are needed: canClick waits for the appear animation, IsClosing blocks
			// any other scroll while one is open.
			if (!IsClosing && canClick) {
				IsClosing = true;

				canClick = false;

				GameContext.Events.fireEvent (new ActionEvent ("questionScroll:Clicked", this));

				QuestionScroll.setHoverable (false);

				// Removes this box from the main UI's list and re-lays out the remaining boxes.
				EgyptBootManager.myLevelMainUIWindow.removeGodBox (this);
				EgyptBootManager.myLevelMainUIWindow.moveGodBoxes ();

				if (messageText != null) {
					messageText.setText (MessageText, string.Empty);
					PositionUtils.SetLocalPositionY (messageText.transform, -0.95f);
					PositionUtils.SetLocalPositionY (titleLabel.transform, -0.8f);

					float textHeight = messageText.getTextHeight ();

					if (bigScroll != null) {
						// Part 2 is sized to the text plus a margin: a text height of 1.0 gives a
						// part height of 1.14.
						bigScroll.setPartHeight (2, textHeight + 0.14f);
						bigScroll.applyModifications ();

						// The hint and resource row are placed relative to the resized height, at
						// -height + 0.89 and -height + 1.2.
						PositionUtils.SetLocalPositionY (clickToContinueText.transform, -bigScroll.getWindowHeight () + 0.89f);
						if (resourceItems.Count > 0 && resourceItems [0] != null) {
							PositionUtils.SetLocalPositionY (resourceItems [0].transform, -bigScroll.getWindowHeight () + 1.2f);
						}
					}
					// When both scrolls exist, these values run last and win for the shared hint
					// and resource positions.
					if (bigScroll2 != null) {
						bigScroll2.setPartHeight (2, textHeight + 0.14f);
						bigScroll2.applyModifications ();

						PositionUtils.SetLocalPositionY (clickToContinueText.transform, -bigScroll2.getWindowHeight () + 0.89f);
						if (resourceItems.Count > 0 && resourceItems [0] != null) {
							PositionUtils.SetLocalPositionY (resourceItems [0].transform, -bigScroll2.getWindowHeight () + 1.2f);
						}
					}
				}

				ShowBigScroll ();
			}
		}

		private void ShowBigScroll ()
		{
			// Clicks are blocked for the whole transition and unblocked only in HideBigScroll.
			GameContext.SceneRouter.playSound ("flying scrolls_1", false, 8, false);
			ClickBlocker.setActive (true);

			// Horizontal squash of 1 to 0.8 to 1.04 to 1 over 1.12 s, while stretch below does 1
			// to 0.8 to 1 vertically over 1 s.
			FloatTween[] squeeze = new FloatTween[] {
				new FloatTween (0.5f, 1f, 0.8f, new EaseFunction (EaseCurves3.Calculate), v => transform.localScale = PositionUtils.WithX (transform.localScale, (float) v), false),
				new FloatTween (0.5f, 0.8f, 1.04f, new EaseFunction (EaseCurves.EaseInOut), v => transform.localScale = PositionUtils.WithX (transform.localScale, (float) v), false),
				new FloatTween (0.12f, 1.04f, 1f, new EaseFunction (EaseCurves3.Calculate), v => transform.localScale = PositionUtils.WithX (transform.localScale, (float) v), false)
			};

			FloatTween[] stretch = new FloatTween[] {
				new FloatTween (0.5f, 1f, 0.8f, new EaseFunction (EaseCurves3.Calculate), v => transform.localScale = PositionUtils.WithY (transform.localScale, (float) v), false),
				new FloatTween (0.5f, 0.8f, 1f, new EaseFunction (EaseCurves3.Calculate), v => transform.localScale = PositionUtils.WithY (transform.localScale, (float) v), false)
			};

			FloatTween[] moveX = new FloatTween[] {
				new FloatTween (1f, transform.localPosition.x, targetPosition.x, new EaseFunction (EaseCurves.EaseInOut), v => PositionUtils.SetLocalPositionX (transform, (float) v), false)
			};

			// The resized height is read here, after onMouseUp applied it: a height of 4 sends Y
			// to -3.8 + 2 = -1.8.
			FloatTween[] moveY = new FloatTween[] {
				new FloatTween (1f, transform.localPosition.y, targetPosition.y + bigScroll.getWindowHeight () / 2f, new EaseFunction (EaseCurves3.Calculate), v => PositionUtils.SetLocalPositionY (transform, (float) v), false)
			};

			// The five steps last 0.5 + 0.001 + 0.249 + 0.001 + 0.249 = 1.0 s, matching the 1 s
			// move.
			FloatTween[] swapScrolls = new FloatTween[] {
				new FloatTween (0.5f, 1f, 0f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float alpha = (float) v;
					QuestionScroll.setAlpha (alpha);
					lightScroll.setAlpha (alpha);
					lightGlow.setAlpha (alpha);
				}, false),
				new FloatTween (0.001f, 0f, 0f, new EaseFunction (EaseCurves3.Calculate), v => {
					QuestionScroll.setActive (false);
					bigScroll.setActive (true);
					messageText.setActive (false);
					clickToContinueText.setActive (false);
					TweenManager.Remove (clickToContinueTween);
					titleLabel.setActive (false);
					for (int i = 0; i < resourceItems.Count; i++) {
						resourceItems [i].setActive (false);
					}
					bigScroll2.setActive (false);
					bigScroll.setAlpha (0f);
					for (int i = 0; i < bigScrollParts.Count; i++) {
						bigScrollParts [i].setAlpha (0f);
					}
				}, false),
				new FloatTween (0.249f, 0f, 1f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float alpha = (float) v;
					bigScroll.setAlpha (alpha);
					for (int i = 0; i < bigScrollParts.Count; i++) {
						bigScrollParts [i].setAlpha (alpha);
					}
				}, false),
				new FloatTween (0.001f, 0f, 0f, new EaseFunction (EaseCurves3.Calculate), v => {
					bigScroll2.setActive (true);
					messageText.setActive (true);
					clickToContinueText.setActive (true);
					clickToContinueTween = EffectFactory.TextColorEffect (clickToContinueText, false, 1f, null);
					TweenManager.Add (clickToContinueTween);
					titleLabel.setActive (true);
					for (int i = 0; i < resourceItems.Count; i++) {
						resourceItems [i].setActive (true);
					}
				}, false),
				new FloatTween (0.249f, 1f, 0f, new EaseFunction (EaseCurves.EaseInOut), v => bigScroll2.setAlpha ((float) v), false)
			};

			// When the swap finishes, the window is re-added as a Popup and only then starts
			// listening for the closing click.
			swapScrolls [swapScrolls.Length - 1].SetOnComplete (new TweenCallback (() => {
				GameContext.Windows.removeWindow (this);
				GameContext.Windows.addWindow (this, WindowType.Popup);
				clickListener = listenEvents<MouseClickEvent> (OnClickToClose);
				GameContext.Events.fireEvent (new ActionEvent ("bigScroll:WaitForClickToClose", this));
			}));

			ClickBlocker.setActive (true);

			// All five sequences run in parallel; the destroy handler stops them if the window is
			// destroyed mid-transition.
			Tween squeezeTween = TweenManager.Add (new TweenSequence (squeeze, false));
			Tween stretchTween = TweenManager.Add (new TweenSequence (stretch, false));
			Tween moveXTween = TweenManager.Add (new TweenSequence (moveX, false));
			Tween moveYTween = TweenManager.Add (new TweenSequence (moveY, false));
			Tween swapTween = TweenManager.Add (new TweenSequence (swapScrolls, false));

			addDestroyHandler (new HookHandler (() => {
				squeezeTween.destroy (false);
				stretchTween.destroy (false);
				moveXTween.destroy (false);
				moveYTween.destroy (false);
				swapTween.destroy (false);
			}), null);
		}

		private void HideBigScroll ()
		{
			ClickBlocker.setActive (false);

			// Scale X and Y each grow from 1 to 1.2 over 0.25 s while the window rises 2.5 units
			// over 1.25 s.
			FloatTween[] scaleUp = new FloatTween[] {
				new FloatTween (0.25f, 1f, 1.2f, new EaseFunction (EaseCurves3.Calculate), v => transform.localScale = PositionUtils.WithX (transform.localScale, (float) v), false)
			};

			FloatTween[] stretchUp = new FloatTween[] {
				new FloatTween (0.25f, 1f, 1.2f, new EaseFunction (EaseCurves3.Calculate), v => transform.localScale = PositionUtils.WithY (transform.localScale, (float) v), false)
			};

			float startY = transform.localPosition.y;
			FloatTween[] flyAway = new FloatTween[] {
				new FloatTween (1.25f, startY, startY + 2.5f, new EaseFunction (EaseCurves3.Calculate), v => PositionUtils.SetLocalPositionY (transform, (float) v), false)
			};

			// bigScroll2 is raised to full alpha over 0.129 s, the contents are hidden and
			// released in one step, then bigScroll fades out over 0.12 s, 0.25 s in total.
			FloatTween[] fadeOut = new FloatTween[] {
				new FloatTween (0.129f, 0f, 1f, new EaseFunction (EaseCurves3.Calculate), v => bigScroll2.setAlpha ((float) v), false),
				new FloatTween (0.001f, 0f, 0f, new EaseFunction (EaseCurves3.Calculate), v => {
					messageText.setActive (false);
					titleLabel.setActive (false);
					ReleaseResourceItems ();
					bigScroll2.setActive (false);
				}, false),
				new FloatTween (0.12f, 1f, 0f, new EaseFunction (EaseCurves3.Calculate), v => {
					if (bigScroll != null) {
						bigScroll.setAlpha ((float) v);
					}
				}, false)
			};

			GameContext.Events.fireEvent (new ActionEvent ("bigScroll:Away", this));

			// This completes long before the 1.25 s fly-away; destroy runs the handlers added
			// below, which stop the remaining tweens. IsClosing is cleared only here, so another
			// scroll can open only after this one is gone.
			fadeOut [fadeOut.Length - 1].SetOnComplete (new TweenCallback (() => {
				IsClosing = false;
				destroy ();
			}));

			Tween scaleUpTween = TweenManager.Add (new TweenSequence (scaleUp, false));
			Tween stretchUpTween = TweenManager.Add (new TweenSequence (stretchUp, false));
			Tween flyAwayTween = TweenManager.Add (new TweenSequence (flyAway, false));
			Tween fadeOutTween = TweenManager.Add (new TweenSequence (fadeOut, false));

			addDestroyHandler (new HookHandler (() => {
				scaleUpTween.destroy (false);
				stretchUpTween.destroy (false);
				flyAwayTween.destroy (false);
				fadeOutTween.destroy (false);
				// Safe to reach after the fade already released the items, because the list is
				// empty by then and the loop does nothing.
				ReleaseResourceItems ();
			}), null);
		}

		private void ReleaseResourceItems ()
		{
			// Release each item, then clear the list, so a second call finds nothing to release.
			for (int i = 0; i < resourceItems.Count; i++) {
				resourceItems [i].Release ();
			}
			resourceItems.Clear ();
		}

		public void PlayAppearAnimation ()
		{
			GameContext.Events.fireEvent (new ActionEvent ("questionScroll:Appear", this));
			GameContext.SceneRouter.playSound ("flying scrolls", false, 8, false);
			// A second flying sound is scheduled on the secondary ticker with 1000 as its delay.
			GameContext.SecondaryTicker.Add (1000, new JobCallback (PlayFlyingSound), "flySound2Job", false, 0);

			// Target X puts the scroll's centre half its width right of the camera's left edge, so
			// its left side meets that edge.
			float targetX = CameraUtils.getMinX () + QuestionScroll.getBoundsSize ().x / 2f;

			// Scale 0.4 to 1.1 to 1, hold, dip to 0.6, hold, back up to 1.1 and 1: 2.0 s in total;
			// the hold steps with empty callbacks only spend time.
			FloatTween[] bounce = new FloatTween[] {
				new FloatTween (0.25f, 0.4f, 1.1f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float scale = (float) v;
					transform.localScale = new Vector3 (scale, scale, transform.localScale.z);
				}, false),
				new FloatTween (0.25f, 1.1f, 1f, new EaseFunction (EaseCurves3.Calculate), v => {
					float scale = (float) v;
					transform.localScale = new Vector3 (scale, scale, transform.localScale.z);
				}, false),
				new FloatTween (0.5f, 1f, 1f, new EaseFunction (EaseCurves3.Calculate), v => { }, false),
				new FloatTween (0.25f, 1f, 0.6f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float scale = (float) v;
					transform.localScale = new Vector3 (scale, scale, transform.localScale.z);
				}, false),
				new FloatTween (0.25f, 1f, 1f, new EaseFunction (EaseCurves3.Calculate), v => { }, false),
				new FloatTween (0.25f, 0.6f, 1.1f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float scale = (float) v;
					transform.localScale = new Vector3 (scale, scale, transform.localScale.z);
				}, false),
				new FloatTween (0.25f, 1.1f, 1f, new EaseFunction (EaseCurves3.Calculate), v => {
					float scale = (float) v;
					transform.localScale = new Vector3 (scale, scale, transform.localScale.z);
				}, false)
			};

			// Rise from Y 0 to 1 in 0.5 s, hold 0.5 s, then over 0.75 s move X from 0 to targetX
			// and Y from 1 to TargetY: with TargetY 3, halfway gives Y 2.
			FloatTween[] fly = new FloatTween[] {
				new FloatTween (0.25f, 0f, 0.5f, new EaseFunction (EaseCurves.EaseInOut), v => PositionUtils.SetLocalPositionY (transform, (float) v), false),
				new FloatTween (0.25f, 0.5f, 1f, new EaseFunction (EaseCurves.EaseInOut), v => PositionUtils.SetLocalPositionY (transform, (float) v), false),
				new FloatTween (0.5f, 1f, 1f, new EaseFunction (EaseCurves3.Calculate), v => { }, false),
				new FloatTween (0.75f, 0f, 1f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float progress = (float) v;
					PositionUtils.SetLocalPositionX (transform, progress * targetX);
					PositionUtils.SetLocalPositionY (transform, 1f + progress * (TargetY - 1f));
				}, false)
			};

			// Fade in, hold, fade out, hold, fade in: 1.75 s, the same length as fly, so the
			// scroll is fully visible when it stops.
			FloatTween[] fade = new FloatTween[] {
				new FloatTween (0.25f, 0f, 1f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float alpha = (float) v;
					QuestionScroll.setAlpha (alpha);
					lightScroll.setAlpha (alpha);
					lightGlow.setAlpha (alpha);
				}, false),
				new FloatTween (0.75f, 1f, 1f, new EaseFunction (EaseCurves3.Calculate), v => { }, false),
				new FloatTween (0.25f, 1f, 0f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float alpha = (float) v;
					QuestionScroll.setAlpha (alpha);
					lightScroll.setAlpha (alpha);
					lightGlow.setAlpha (alpha);
				}, false),
				new FloatTween (0.25f, 1f, 1f, new EaseFunction (EaseCurves3.Calculate), v => { }, false),
				new FloatTween (0.25f, 0f, 1f, new EaseFunction (EaseCurves.EaseInOut), v => {
					float alpha = (float) v;
					QuestionScroll.setAlpha (alpha);
					lightScroll.setAlpha (alpha);
					lightGlow.setAlpha (alpha);
				}, false)
			};

			FloatTween[] lightScrollBlink = new FloatTween[] {
				new FloatTween (0.5f, 0f, 1f, new EaseFunction (EaseCurves3.Calculate), v => lightScroll.setAlpha ((float) v), false),
				new FloatTween (0.5f, 1f, 0f, new EaseFunction (EaseCurves3.Calculate), v => lightScroll.setAlpha ((float) v), false)
			};

			FloatTween[] lightBlink = new FloatTween[] {
				new FloatTween (1.1f, 0f, 1f, new EaseFunction (EaseCurves3.Calculate), v => lightGlow.setAlpha ((float) v), false),
				new FloatTween (1.1f, 1f, 0f, new EaseFunction (EaseCurves3.Calculate), v => lightGlow.setAlpha ((float) v), false)
			};

			Vector3 lightRotation = lightScroll.transform.localRotation.eulerAngles;

			// Rotates the glow's Z angle from 0 to 360 every 4 s, keeping the X and Y angles read
			// from lightScroll.
			FloatTween[] lightSpin = new FloatTween[] {
				new FloatTween (4f, 0f, 360f, new EaseFunction (EaseCurves3.Calculate), v => lightGlow.transform.localRotation = Quaternion.Euler (lightRotation.x, lightRotation.y, (float) v), false)
			};

			// Only after the fly ends do the looping light effects start, hover turn on and clicks
			// become allowed.
			fly [fly.Length - 1].SetOnComplete (new TweenCallback (() => {
				Tween spinTween = TweenManager.Add (new TweenSequence (lightSpin, false).SetLooping (true));
				Tween lightScrollTween = TweenManager.Add (new TweenSequence (lightScrollBlink, false).SetLooping (true));
				Tween lightTween = TweenManager.Add (new TweenSequence (lightBlink, false).SetLooping (true));
				addDestroyHandler (new HookHandler (() => {
					spinTween.destroy (false);
					lightScrollTween.destroy (false);
					lightTween.destroy (false);
				}), null);
				QuestionScroll.setHoverable (true);
				GameContext.Events.fireEvent (new ActionEvent ("questionScroll:Away", this));
				canClick = true;
			}));

			Tween bounceTween = TweenManager.Add (new TweenSequence (bounce, false));
			Tween flyTween = TweenManager.Add (new TweenSequence (fly, false));
			Tween fadeTween = TweenManager.Add (new TweenSequence (fade, false));

			addDestroyHandler (new HookHandler (() => {
				bounceTween.destroy (false);
				flyTween.destroy (false);
				fadeTween.destroy (false);
			}), null);
		}

		public void MoveTo (Vector3 position)
		{
			// The whole vector is compared, but only Y is animated; X and Z of the target are
			// ignored.
			if (position != transform.localPosition) {
				QuestionScroll.setHoverable (false);
				FloatTween moveTween = new FloatTween (0.75f, transform.localPosition.y, position.y, new EaseFunction (EaseCurves3.Calculate), v => PositionUtils.SetLocalPositionY (transform, (float) v), false);
				// Hover is off during the move and restored when it completes.
				moveTween.SetOnComplete (new TweenCallback (() => QuestionScroll.setHoverable (true)));
				TweenManager.Add (moveTween);
				addDestroyHandler (new HookHandler (() => moveTween.destroy (false)), null);
			}
		}

		/// <summary>
		/// Destination of the expanded scroll; ShowBigScroll lifts its Y by half the scroll height.
		/// </summary>
		private static readonly Vector3 targetPosition = new Vector3 (0f, -3.8f, 0f);

		/// <summary>
		/// Static so it can be passed as the ticker's job callback.
		/// </summary>
		private static void PlayFlyingSound ()
		{
			GameContext.SceneRouter.playSound ("flying scrolls", false, 8, false);
		}
	}
}
