/*
 * Shows the level-complete popup. It fills in time, best time and science points from game-logic
 * variables, then animates each earned star with staggered position, scale and rotation tweens,
 * particles and a sound. Star tweens and ticker jobs go into lists so that cancelJobsAndTweens can
 * stop them. That happens at the start of each initialize and on hide, so a reopened popup never
 * runs the previous show's animations. The Next button is rewired on every initialize, depending
 * on whether the current level is the last configured one.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ni.ui;
using ni.game.based;
using ni.utils.str;
using ni.utils.math;
using ni.game.based.ui;
using ni.game.based.text;

using Alignments;
using Effects;
using ScreenEvents;
using App.Jobs;

using egypt.logic;
using SystemStrings = ni.game.logic.SystemStrings;


namespace egypt.ui
{
	public class LevelWinPopup : UIWindowBase
	{
        //
        // Fields
        //
        #region Fields

        const float tweenDurationInSeconds = 2f;

	    /// <summary>
	    /// Star tweens and start jobs for the current show, emptied by cancelJobsAndTweens.
	    /// </summary>
	    List<Tween> myTweens = new List<Tween>();
	    List<Job> myJobs = new List<Job>();
		
		TextObjectTMP myYourTimeLabel;
		TextObjectTMP myYourTimeValue;
		TextObjectTMP myBestTimeValue;
		TextObjectTMP myWithoutTimeModeText;

		MeshAnimatorObject[] myStars = new MeshAnimatorObject[3];
		ParticlesObject[] myParticles = new ParticlesObject[3];
		/// <summary>
		/// Resting star positions captured once in onCreated. Every animation starts from them and
		/// ends on them, whatever state an earlier show left behind.
		/// </summary>
		Vector3[] myStarLocalPositions = new Vector3[3];

        NIButtonMesh myNextButton;
		Tween myNextButtonBlinkingTween;

		NIButtonMesh myRestartButton;
        TextObjectTMP mySciencePoints;
        #endregion

		//
		// Private methods
		//
		#region Private methods

		protected override void onCreated()
		{
			base.onCreated();

			myYourTimeLabel = getChildByName<TextObjectTMP>("YourTimeLabel");
			myYourTimeValue = getChildByName<TextObjectTMP>("YourTimeValue");
			myBestTimeValue = getChildByName<TextObjectTMP>("BestTimeValue");
            myWithoutTimeModeText = getChildByName<TextObjectTMP>("WithoutTimeModeText");

			for (int i = 0; i < myStars.Length; i++)
			{
			    myStars[i] = getChildByName<MeshAnimatorObject>("Star" + i);
				myStarLocalPositions[i] = myStars[i].transform.localPosition;
			}

			myRestartButton = getChildByName<NIButtonMesh>("RestartButton");
			myRestartButton.addListener((btn) =>
			{
				hideNow();
			});

			myNextButton = getChildByName<NIButtonMesh>("NextButton");
            mySciencePoints = getChildByName<TextObjectTMP>("sciencePoints");
		}

		#endregion

		public void initialize()
		{
			cancelJobsAndTweens();

            // Stays 3 when the visible mode is off, so all three stars are shown then; only the
            // time branch reads the earned count.
            int starsCount = 3;
				
		    if (!GameContext.IsCurrentModeVisible())
		    {
                myYourTimeLabel.setActive(false);
                myWithoutTimeModeText.setActive(true);
                mySciencePoints.setTextAsIs(TypeConvert.asInt(GameContext.GameLogic.getVariable(EgyptStrings.str_lastSciencePoints).getValue()).ToString());
		    }
		    else
		    {
                myYourTimeLabel.setActive(true);
                myWithoutTimeModeText.setActive(false);

                starsCount = TypeConvert.asInt(GameContext.GameLogic.getVariable(ni.game.logic.SystemStrings.str_lastLevelStars).getValue());
                myYourTimeValue.setTextAsIs(StringUtils.millisecondsToTimeString(TypeConvert.asInt(GameContext.GameLogic.getVariable(ni.game.logic.SystemStrings.str_lastLevelTime).getValue())));
                myBestTimeValue.setTextAsIs(StringUtils.millisecondsToTimeString(TypeConvert.asInt(GameContext.GameLogic.getVariable(ni.game.logic.SystemStrings.str_lastLevelBestTime).getValue())));
                mySciencePoints.setTextAsIs(TypeConvert.asInt(GameContext.GameLogic.getVariable(EgyptStrings.str_lastSciencePoints).getValue()).ToString());
		    }

			myNextButton.setEnabled(true);
			myRestartButton.setEnabled(true);

		    // Random ±5, negated before each earned star, so consecutive stars swing to opposite
		    // sides. If it starts at 5, stars 0, 1 and 2 get -5, 5 and -5.
		    float sign = UnityEngine.Random.Range(-1f, 1f) < 0 ? -5 : 5;

			for (int i = 0; i < 3; i++)
			{
				// Every star, hidden ones included, is first pushed 0.1 back in z from its resting
				// position.
				myStars[i].transform.localPosition = PositionUtils.WithZ(myStarLocalPositions[i], myStarLocalPositions[i].z + 0.1f);

				if (i < starsCount)
				{
					BaseObject star = myStars[i];
					star.setActive(true);

					Vector3 pos0 = myStarLocalPositions[i];
					sign *= -1;
                    

                    // The star's x moves to the absolute value of sign over half the duration,
                    // then eases back to rest. Both the Unity transform and the
                    // TransformDataComponent are written so they stay in step.
                    Tween starTweenX = new TweenSequence(new Tween[] {
                        new FloatTween(0.5f * tweenDurationInSeconds, pos0.x, sign, EaseCurves3.Calculate,
                        value =>
                        {
                            float val = (float) value;
                            star.transform.localPosition = new Vector3(val, star.transform.localPosition.y, pos0.z + 0.1f);
                            star.TransformDataComponent.setPosition(new Vector3(val, star.TransformDataComponent.y, pos0.z + 0.1f));
                        }, false),
                        new FloatTween(0.5f * tweenDurationInSeconds, sign, pos0.x,  EaseCurves.EaseOut,
                        value =>
                        {
                            float val = (float) value;
                            star.transform.localPosition = new Vector3(val, star.transform.localPosition.y, pos0.z);
                            star.TransformDataComponent.setPosition(new Vector3(val, star.TransformDataComponent.y, pos0.z));
                        }, false)
                    }, false);

                    myTweens.Add(starTweenX);

                    // The star drops in from 2 above rest, rises to 3 above, then eases down to
                    // rest, one second per half.
                    Tween starTweenY = new TweenSequence(new Tween[] {
                        new FloatTween(0.5f * tweenDurationInSeconds, pos0.y + 2, pos0.y + 3, EaseCurves3.Calculate,
                        value =>
                        {
                            float val = (float) value;
                            star.transform.localPosition = new Vector3(star.transform.localPosition.x, val, star.transform.localPosition.z);
                            star.TransformDataComponent.setPosition(new Vector3(star.TransformDataComponent.x, val, star.TransformDataComponent.z));
                        }, false),
                        new FloatTween(0.5f * tweenDurationInSeconds, pos0.y + 3, pos0.y,  EaseCurves.EaseOut,
                        value =>
                        {
                            float val = (float) value;
                            star.transform.localPosition = new Vector3(star.transform.localPosition.x, val, star.transform.localPosition.z);
                            star.TransformDataComponent.setPosition(new Vector3(star.TransformDataComponent.x, val, star.TransformDataComponent.z));
                        }, false),
                    }, false);
                    // Per-iteration copy of i. The completion lambda would otherwise capture the
                    // shared loop variable and see its final value.
                    int index = i;
                    starTweenY.SetOnComplete(() =>
                    {
                        // When the fall ends the star's sound plays and its particles stop
                        // looping, so they die out instead of repeating.
                        GameContext.SceneRouter.playSound("win_star_" + index, false, 8, false);
                        if (myParticles[index] != null)
                        {
                            myParticles[index].loop = false;
                        }
                    });

                    myTweens.Add(starTweenY);

					// The scale pulse runs 1.12 → 0.94 over 2 s, jumps to 1.64 over 0.15 s, then
					// settles to 1 over 0.15 s.
					Tween scaleTween = new TweenSequence(new Tween[] {
						new FloatTween(tweenDurationInSeconds, 1.12f, 0.94f, EaseCurves3.Calculate,
							value =>
							{
								float val = (float) value;
								star.transform.localScale = new Vector3(val, val, 1);
							    star.TransformDataComponent.setScale(val, val);
							}, false),
						new FloatTween(0.075f * tweenDurationInSeconds, 0.94f, 1.64f, EaseCurves3.Calculate,
							value =>
							{
								float val = (float) value;
								star.transform.localScale = new Vector3(val, val, 1);
							    star.TransformDataComponent.setScale(val, val);
							}, false),
						new FloatTween(0.075f * tweenDurationInSeconds, 1.64f, 1, EaseCurves.EaseOut,
							value =>
							{
								float val = (float) value;
								star.transform.localScale = new Vector3(val, val, 1);
							    star.TransformDataComponent.setScale(val, val);
							}, false)
					}, false);

					myTweens.Add(scaleTween);

					FloatTween rotateTween = EffectFactory.RotateZEffect(star.transform, false, 1f, 2 * 1.15f);
				    myTweens.Add(rotateTween);

					// Start delay of i * 400, giving 0, 400 and 800 for the three stars, so they
					// land one after another.
					myJobs.Add(GameContext.PrimaryTicker.Add((int) (2f * i * 200f), () =>
					{
						TweenManager.Add(rotateTween);
						TweenManager.Add(starTweenX);
						TweenManager.Add(starTweenY);
						TweenManager.Add(scaleTween);
					}, "startStarTweenJob" + i, false, 0));
				}
				else
				{
				    myStars[i].setActive(false);
				}
			}

		    // The glow tween is created once and reused; Reset restarts it on each show.
		    if (myNextButtonBlinkingTween == null)
		    {
                myNextButtonBlinkingTween = EffectFactory.GlowEffect(myNextButton.myMeshAnimator, false);
			}

			myNextButtonBlinkingTween.Reset();
			TweenManager.Add(myNextButtonBlinkingTween);

			initializeParticles(starsCount);
		    
			ni.game.based.LevelObject level = ni.game.based.LevelObject.getLevelObject();
			if (level != null)
			{
			    // Clearing listeners first keeps them from piling up across repeated initialize
			    // calls.
			    myNextButton.removeAllListeners();

                // At or beyond the configured level count the button has no action and opens the
                // authors window, which returns to the menu. Otherwise the button action is
                // "GOTO_MAP".
                if (level.getLevelNum() >= AppConfig2.GetLevelsNumber())
			    {
			        myNextButton.BUTTON_ACTION = string.Empty;

			        myNextButton.addListener((btn) =>
			        {
			            hideNow();
			            EgyptBootManager.openAuthorsWindow().setBackButtonAction("GOTO_MENU");
			        });
			    }
                else
			    {
			        myNextButton.BUTTON_ACTION = "GOTO_MAP";

			        myNextButton.addListener((btn) =>
			        {
			            hideNow();
			        });
			    }
			}
		}

	    void initializeParticles(int starsCount)
	    {
            for (int i = 0; i < starsCount; i++)
            {
                // Each star's particle effect is created and attached on first use, then reused
                // with looping turned back on. The star's Y tween switches looping off again when
                // it lands.
                if (myParticles[i] == null)
                {
                    ParticlesObject starParticles = ParticlesEffects.tail(EgyptStrings.str_achievementslights, SystemStrings.str_idle0);
                    
					myStars[i].addChild(starParticles, new Vector3(0, 0, 0.01f));
                    starParticles.transform.localScale = new Vector3(1.8f, 1.8f, 1);

					myParticles[i] = starParticles;
				}
                else
                {
					myParticles[i].loop = true;
				}

				myParticles[i].play();
			}
		}

		public override void showNow()
		{
			GameContext.Windows.openWithFog(this, () =>
			{
				// The popup is registered as a System window inside the callback passed to
				// openWithFog.
				GameContext.Windows.addWindow(this, WindowType.System);
			}, null);
		}

        protected override void onHide()
        {
            cancelJobsAndTweens();
        }

	    void cancelJobsAndTweens()
		{
			for (int i = 0; i < myJobs.Count; i++)
			{
                GameContext.PrimaryTicker.Cancel(myJobs[i]);
			}
			myJobs.Clear();

            for (int i = 0; i < myTweens.Count; i++)
            {
                if (myTweens[i] != null)
                {
                    // Each tween is completed and then destroyed. The blink tween is also removed
                    // from TweenManager because it is not held in myTweens.
                    myTweens[i].Complete(false);
                    myTweens[i].destroy(false);
                }
            }
            myTweens.Clear();

			if (myNextButtonBlinkingTween != null)
            {
                myNextButtonBlinkingTween.Complete(false);
                TweenManager.Remove(myNextButtonBlinkingTween);
                myNextButtonBlinkingTween.destroy(false);
            }
		}
	}
}
