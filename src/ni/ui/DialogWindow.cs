/*
 * Runs a two-sided dialog screen: a background, a left and a right character, and a text box on
 * each side. A caller first passes a Dialog to setCurrentDialog, then sets characters and text for
 * each frame. On frame 0 changes apply at once. On later frames they animate: a character shrinks,
 * swaps its mesh and grows back, and the text box zooms and fades out before the other box zooms
 * and fades in. Mouse clicks move the Dialog to its next frame. isAnyTweenWorking lets callers
 * wait for these animations to finish.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.game.based;
using ni.utils.str;
using ni.game.based.text;
using ni.ui.alignment;
using ni.game.briefings;
using ni.events;

using TMPro;
using Alignments;
using App.Jobs;
using Effects;
using ScreenEvents;

namespace ni.ui
{
	public class DialogWindow : UIWindowBaseObject
	{
		private MeshAnimatorObject myBackScreen;
		private MeshAnimatorObject myLeftBack;
		private MeshAnimatorObject myLeftCharacter;
		private MeshAnimatorObject myRightBack;
		private MeshAnimatorObject myRightCharacter;

		private TextObjectTMP myDialogTextLeft;
		private NIContainer myTextBoxLeftContainer;
		/// <summary>
		/// Nine-part background behind the left text; _setDialogText stretches part 2 to fit the
		/// text height.
		/// </summary>
		private Multiline myTextBoxLeft;
		private TextObjectTMP myDialogTextRight;
		private NIContainer myTextBoxRightContainer;
		private Multiline myTextBoxRight;

		private Tween myTextBoxTween;

		/// <summary>
		/// Needed before setLeftCharacterRes, setRightCharacterRes or setCharacterText, since each
		/// reads its current frame.
		/// </summary>
		private Dialog currentDialog = null;
		public Callback onSetCurrentDialogDelegate;

		private Job myStartListenClickJob;
		private IListenerHolder myMouseClickEventListenerHolder;

		private Tween myLeftCharacterZoomOutTween;
		private Tween myLeftCharacterZoomInTween;
		private Tween myTextBoxZoomOutTween;
		private Tween myTextBoxZoomInTween;
		private Tween myTextBoxAlphaTween;
		private Tween myRightCharacterZoomOutTween;
		private Tween myRightCharacterZoomInTween;

		/// <summary>
		/// Half of a zoom cycle in seconds: shrinking takes one half and growing back takes the
		/// other.
		/// </summary>
		public const float halfZoomTimeInSeconds = 0.42f;

		/// <summary>
		/// Tells setCharacterText which box to zoom and fade out. It is updated only after the
		/// outgoing box has been chosen.
		/// </summary>
		private bool myLastTextBoxWasLeft = false;

		protected override void onCreated()
		{
			base.onCreated();

			{
				// The fog child is hidden as soon as the window is created.
				BaseObject fog = getChildByName<BaseObject>("FogSprite");
				fog.setActive(false);
			}

			myBackScreen = getChildByName<MeshAnimatorObject>("BackScreen");
			myLeftBack = getChildByName<MeshAnimatorObject>("BackLeft");
			myLeftCharacter = getChildByName<MeshAnimatorObject>("Character0");
			myRightBack = getChildByName<MeshAnimatorObject>("BackRight");
			myRightCharacter = getChildByName<MeshAnimatorObject>("Character1");

			// Darkening is turned off on both backs and both characters so they start at full
			// brightness.
			myLeftBack.myMeshAnimator.rendererHolder.setDarken(false, false);
			myLeftCharacter.myMeshAnimator.rendererHolder.setDarken(false, false);

			myRightBack.myMeshAnimator.rendererHolder.setDarken(false, false);
			myRightCharacter.myMeshAnimator.rendererHolder.setDarken(false, false);

			myTextBoxLeftContainer = getChildByName<NIContainer>("TextBoxLeftContainer");

			myTextBoxLeft = getChildByName<Multiline>("TextBoxLeft");

			myDialogTextLeft = getChildByName<TextObjectTMP>("DialogTextLeft");
			myDialogTextLeft.darkenText(false);

			// Both text boxes start fully transparent until setCharacterText shows one of them.
			setTextBoxAlpha(0.0f, true);

			myTextBoxRightContainer = getChildByName<NIContainer>("TextBoxRightContainer");

			myTextBoxRight = getChildByName<Multiline>("TextBoxRight");

			myDialogTextRight = getChildByName<TextObjectTMP>("DialogTextRight");
			// Sets the right text's X scale to -1, which mirrors it horizontally.
			myDialogTextRight.transform.localScale = PositionUtils.WithX(myDialogTextRight.transform.localScale, -1.0f);
			myDialogTextRight.darkenText(false);

			setTextBoxAlpha(0.0f, false);

			// On frame 0, click listening starts only after the configured click delay, so a click
			// already in progress cannot skip the first line. On later frames it starts at once.
			onSetCurrentDialogDelegate = () =>
			{
				if (currentDialog != null)
				{
					if (currentDialog.getCurrentFrame() == 0)
					{
						myStartListenClickJob = GameContext.PrimaryTicker.Add(AppConfig2.GetDialogClickDelay(), () =>
						{
							startListenClick();
						}, "StartListenClickJob", false, 0);

					}
					else
					{
						startListenClick();
					}
				}
			};

			// On destroy, stops the text box tween, cancels a pending delayed listen and removes
			// the click listener, so no callback runs against a destroyed window.
			addDestroyHandler(new HookHandler(() =>
				{
					destroyTextBoxTween();
					if (myStartListenClickJob != null)
					{
						GameContext.PrimaryTicker.Cancel(myStartListenClickJob);
					}

					if (myMouseClickEventListenerHolder != null)
					{
						myMouseClickEventListenerHolder.unlisten();
					}
				}
			), null);
		}

		public void setCurrentDialog(Dialog dialog)
		{
			currentDialog = dialog;
			if (onSetCurrentDialogDelegate != null)
			{
				onSetCurrentDialogDelegate();
			}
		}

		private void startListenClick()
		{
			// The null check registers the listener only once, however many frames call this.
			if (myMouseClickEventListenerHolder == null)
			{
				myMouseClickEventListenerHolder = this.listenEvents<MouseClickEvent>(evt =>
				{
					// A click advances only if it is a left click, a dialog is set, the dialog
					// allows the next frame and the window is active. The dialog's pending job is
					// cancelled first so it cannot also advance the frame.
					if (evt.isLeftButtonClick
						&& currentDialog != null
						&& currentDialog.canStartNextFrame()
						&& isActiveDeeply())

					{
						GameContext.SceneRouter.playSound("ui/button_click", false, 8, false);

						currentDialog.cancelJob();
						currentDialog.startNextFrame();
					}
				});

			}
		}

		private void destroyTextBoxTween()
		{
			if (myTextBoxTween != null)
			{
				myTextBoxTween.destroy(false);
			}
		}

		public void setTextBoxAlpha(float value, bool isLeftText)
		{
			if (isLeftText)
			{
				myDialogTextLeft.setAlpha(value);
				myTextBoxLeft.setAlpha(value);
			}
			else
			{
				myDialogTextRight.setAlpha(value);
				myTextBoxRight.setAlpha(value);
			}
		}

		public void setBackRes(Str resName)
		{
			myBackScreen.setMesh(resName);
		}

		public void setLeftCharacterRes(Str resName)
		{
			// If the same resource is requested again, nothing happens, so no animation replays.
			if (myLeftCharacter.getResName() == resName)
			{
				return;
			}

			// After frame 0, the tweens are created once and reused. Each is removed and reset
			// before it is added again, so a quick second call restarts it instead of running two
			// copies.
			if (currentDialog.getCurrentFrame() > 0)
			{
				if (myLeftCharacterZoomOutTween == null)
				{
					myLeftCharacterZoomOutTween = EffectFactory.ScaleXYOnceEffect(myLeftCharacter.transform, false, DialogWindow.halfZoomTimeInSeconds);
				}

				TweenManager.Remove(myLeftCharacterZoomOutTween);
				myLeftCharacterZoomOutTween.Reset();

				// This callback reads myLeftCharacterZoomInTween when it runs, so creating that
				// tween a few lines below is fine. The mesh swaps at the smallest point of the
				// zoom.
				myLeftCharacterZoomOutTween.SetOnComplete(() =>
					{
						myLeftCharacter.setMesh(resName);
						myLeftCharacter.myMeshAnimator.rendererHolder.setDarken(false, false);
						TweenManager.Add(myLeftCharacterZoomInTween);
					});

				TweenManager.Add(myLeftCharacterZoomOutTween);

				if (myLeftCharacterZoomInTween == null)
				{
					myLeftCharacterZoomInTween = EffectFactory.ScaleXYDelayEffect(myLeftCharacter.transform, false, DialogWindow.halfZoomTimeInSeconds);
				}

				TweenManager.Remove(myLeftCharacterZoomInTween);
				myLeftCharacterZoomInTween.Reset();
			}
			else
			{
				myLeftCharacter.setMesh(resName);
				myLeftCharacter.myMeshAnimator.rendererHolder.setDarken(false, false);
			}
		}

		public void setRightCharacterRes(Str resName)
		{
			// Mirrors setLeftCharacterRes for the right character.
			if (myRightCharacter.getResName() == resName)
			{
				return;
			}

			if (currentDialog.getCurrentFrame() > 0)
			{
				if (myRightCharacterZoomOutTween == null)
				{
					myRightCharacterZoomOutTween = EffectFactory.ScaleXYOnceEffect(myRightCharacter.transform, false, DialogWindow.halfZoomTimeInSeconds);
				}

				TweenManager.Remove(myRightCharacterZoomOutTween);
				myRightCharacterZoomOutTween.Reset();

				myRightCharacterZoomOutTween.SetOnComplete(() =>
					{
						myRightCharacter.setMesh(resName);
						myRightCharacter.myMeshAnimator.rendererHolder.setDarken(false, false);
						TweenManager.Add(myRightCharacterZoomInTween);
					});

				TweenManager.Add(myRightCharacterZoomOutTween);

				if (myRightCharacterZoomInTween == null)
				{
					myRightCharacterZoomInTween = EffectFactory.ScaleXYDelayEffect(myRightCharacter.transform, false, DialogWindow.halfZoomTimeInSeconds);
				}

				TweenManager.Remove(myRightCharacterZoomInTween);
				myRightCharacterZoomInTween.Reset();
			}
			else
			{
				myRightCharacter.setMesh(resName);
				myRightCharacter.myMeshAnimator.rendererHolder.setDarken(false, false);
			}
		}

		public void setLeftCharacterActive(bool isActive)
		{
			myLeftCharacter.setActive(isActive);
		}

		public void setRightCharacterActive(bool isActive)
		{
			myRightCharacter.setActive(isActive);
		}

		public bool isAnyTweenWorking()
		{
			// Returns true while any tracked tween is still registered with TweenManager. Tweens
			// that were never created are simply not found.
			return TweenManager.Contains(myLeftCharacterZoomOutTween)
			|| TweenManager.Contains(myLeftCharacterZoomInTween)
			|| TweenManager.Contains(myTextBoxZoomOutTween)
			|| TweenManager.Contains(myTextBoxZoomInTween)
			|| TweenManager.Contains(myRightCharacterZoomOutTween)
			|| TweenManager.Contains(myRightCharacterZoomInTween)
			|| TweenManager.Contains(myTextBoxAlphaTween);
		}

		public void setCharacterText(string text, bool isLeftText)
		{
			// After frame 0: the last used box shrinks from scale 1 to 0.1 over 0.42 s and fades
			// out over 0.21 s. Then the new text is set, the target box grows to 1.09 over 0.336 s
			// and settles to 1 over 0.084 s, and it fades in over 0.21 s.
			if (currentDialog.getCurrentFrame() > 0)
			{
				myTextBoxZoomOutTween = EffectFactory.UniformScaleEffect(myLastTextBoxWasLeft ? myTextBoxLeftContainer.transform : myTextBoxRightContainer.transform, 1, 0.1f, false, halfZoomTimeInSeconds);
				myTextBoxZoomOutTween.SetOnComplete(()=>
					{
						_setDialogText(text, isLeftText);

						Tween[] tweens =
						{
						EffectFactory.UniformScaleEffect(isLeftText ? myTextBoxLeftContainer.transform : myTextBoxRightContainer.transform, 0.1f, 1.09f, false, halfZoomTimeInSeconds * 0.8f),
						EffectFactory.UniformScaleEffect(isLeftText ? myTextBoxLeftContainer.transform : myTextBoxRightContainer.transform, 1.09f, 1f, false, halfZoomTimeInSeconds * 0.2f)
						};
						myTextBoxZoomInTween = new TweenSequence(tweens, false);

						TweenManager.Add(myTextBoxZoomInTween);

						myTextBoxAlphaTween = createAlphaTween(halfZoomTimeInSeconds * 0.5f, 0.0f, 1.0f, isLeftText);
						TweenManager.Add(myTextBoxAlphaTween);
					});

				TweenManager.Add(myTextBoxZoomOutTween);

				// Fades the box named by myLastTextBoxWasLeft, which at this point still means the
				// previous box.
				myTextBoxAlphaTween = createAlphaTween(halfZoomTimeInSeconds * 0.5f, 1.0f, 0.0f, myLastTextBoxWasLeft);
				TweenManager.Add(myTextBoxAlphaTween);

			}
			else
			{
				_setDialogText(text, isLeftText);
				setTextBoxAlpha(1.0f, isLeftText);
			}

			myLastTextBoxWasLeft = isLeftText;
		}

		private void _setDialogText(string text, bool isLeftText)
		{
			if (isLeftText)
			{

				// The localized text is used as a format string, with the player's name as argument {0}.
				myDialogTextLeft.setTextAsIs(string.Format(GameContext.Platform.Localize(text), GameContext.Stats.getUserProfileName()));

				float textHeight = myDialogTextLeft.getTextHeight();
				myTextBoxLeft.setPartHeight(2, Mathf.Max(textHeight - 1.64f, 0.0f));
				myTextBoxLeft.applyModifications();

				// The text is moved down and the box up by half the box height, so the box
				// surrounds the text.
				myDialogTextLeft.transform.localPosition = PositionUtils.WithY(myDialogTextLeft.transform.localPosition, -myTextBoxLeft.getWindowHeight() / 2.0f);
				myTextBoxLeft.transform.localPosition = PositionUtils.WithY(myTextBoxLeft.transform.localPosition, myTextBoxLeft.getWindowHeight() / 2.0f);

				// Hides the opposite box so only one side shows text at a time.
				setTextBoxAlpha(0.0f, false);
			}
			else
			{
				myDialogTextRight.setTextAsIs(string.Format(GameContext.Platform.Localize(text), GameContext.Stats.getUserProfileName()));

				float textHeight = myDialogTextRight.getTextHeight();
				myTextBoxRight.setPartHeight(2, Mathf.Max(textHeight - 1.64f, 0.0f));
				myTextBoxRight.applyModifications();

				myDialogTextRight.transform.localPosition = PositionUtils.WithY(myDialogTextRight.transform.localPosition, -myTextBoxRight.getWindowHeight() / 2.0f);
				myTextBoxRight.transform.localPosition = PositionUtils.WithY(myTextBoxRight.transform.localPosition, myTextBoxRight.getWindowHeight() / 2.0f);

				setTextBoxAlpha(0.0f, true);
			}
		}

		public void hideTextBox()
		{
			setTextBoxAlpha(0.0f, true);
			setTextBoxAlpha(0.0f, false);
		}

		private Tween createAlphaTween(float duration, float fromValue, float toValue, bool isLeftText)
		{
			// The eased value goes straight into setTextBoxAlpha for the chosen side on each
			// update.
			return new FloatTween(duration, fromValue, toValue, EaseCurves3.Calculate, value =>
				{
					float alpha = (float)value;
					setTextBoxAlpha(alpha, isLeftText);
				}, false);
		}
	}
}
