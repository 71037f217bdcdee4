/*
 * Shows achievements one at a time from AchieveManager's show queue in a popup. Action events
 * start a job on the secondary ticker with 2500 that shows the next queued achievement when
 * conditions allow and cancels itself once the queue is empty. showAchieve fills texts, icon and
 * counter, pauses manuscript execution and calls showNow. onShow plays scale, slide and
 * text-colour tweens and arms a click listener after a delay. cancelShow, reached from the OK
 * button, that click or the levelCompleted action, hides the window and resumes manuscripts, while
 * onHide removes the tweens and listener.
 */
using Alignments;
using App.Cheats;
using App.Jobs;
using Effects;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.achievements;
using ni.ui;
using ni.manuscript;
using ni.utils;
using ScreenEvents;
using UnityEngine;
using ni.game.gameresources.events;
using ni.game.tutorial;
namespace egypt.ui
{
    public class AchieveFoundWindow : UIWindowBaseObject
    {
        /// <summary>
        /// Base position for the slide-in; onShow's y tween adds its value to this offset.
        /// </summary>
        public Vector3 myPositionOffset = Vector3.zero;
        
        private MeshAnimatorObject myAchieveIcon;
        private TextObjectTMP myCollectedAchievesText;
        private TextObjectTMP myAchieveName;
        private TextObjectTMP myAchieveDesc;
        private TextObjectTMP myClickToContinueText;
        private Color myClickToContinueTextColor;
        
        private string myCollectedString;

        /// <summary>
        /// Static and shared by every instance; while true the queue job shows nothing new.
        /// showAchieve sets it and cancelShow clears it.
        /// </summary>
        private static bool isWindowShown = false;
        
        /// <summary>
        /// Static, so at most one queue job exists across all instances; createShowJob does nothing
        /// while it is set.
        /// </summary>
        private static Job myShowQueueJob;
        
        private Tween myTween1;
        private Tween myTween2;

        private NIButtonMesh myOkButton;

        private IListenerHolder myActionEventListenerHolder;

        private IListenerHolder myClickEventListenerHolder;

        private Tween myClickToContinueTextTween;

        private Job myStartClickListenerJob;

        protected override void onCreated()
        {
            base.onCreated();
            myAchieveName = getChildByName<TextObjectTMP>("AchieveName");
            myAchieveDesc = getChildByName<TextObjectTMP>("AchieveDesc");
            myAchieveIcon = getChildByName<MeshAnimatorObject>("AchieveIcon");
            myCollectedAchievesText = getChildByName<TextObjectTMP>("CollectedAchievesText");
            if(myCollectedAchievesText != null)
            {
                // The child's initial text is kept as a format string and later filled with
                // "completed/total", so 3 and 10 give "3/10".
                myCollectedString = myCollectedAchievesText.getText();
            }

            myClickToContinueText = getChildByName<TextObjectTMP>("ClickToContinueText");
            // Original colour saved so onShow can restore it before creating the colour effect.
            myClickToContinueTextColor = myClickToContinueText.getTextMesh().color;
            myOkButton = getChildByName<NIButtonMesh>("OkButton");

            if (myOkButton != null)
            {
                myOkButton.addListener((NIButtonBaseMesh btn) =>
                {
                    cancelShow();
                });
            }

            myActionEventListenerHolder = GameContext.Events.registerListener<ActionEvent>((ActionEvent evt) =>
            {
                switch (evt.ACTION)
                {
                    // Destroying first clears the job field so createShowJob schedules a fresh
                    // job. "showAchieveWindow" only starts one if none exists.
                    case "gameplay:started":
                        destroyShowJob();
                        createShowJob();
                        break;
                    case "showAchieveWindow":
                        createShowJob();
                        break;
                    case "levelCompleted":
                        // Cancelling is queued on the primary ticker with delay 0 rather than run
                        // inside the event handler.
                        GameContext.PrimaryTicker.Add(0, () => cancelShow(), "CancelShowAchieveFoundWindowJob");
                        break;
                }
            });
            
            // Removes the tweens, the action listener and the shared queue job.
            addDestroyHandler(delegate
            {
                
                if(myTween1 != null)
                {
                    myTween1.destroy(false);
                }
                
                if(myTween2 != null)
                {
                    myTween2.destroy(false);
                }

                myActionEventListenerHolder.unlisten();

                destroyShowJob();
            });
        }


        private void createShowJob()
        {
            if(myShowQueueJob == null)
            {
                myShowQueueJob = GameContext.SecondaryTicker.Add(2500, () =>
                {
                    // Each run shows the next achievement only when no window is shown,
                    // ClickBlocker.isPlayerControlActive() is false and no tutorial is active. An
                    // empty queue cancels the job until an action event creates a new one.
                    if (!isWindowShown && !ClickBlocker.isPlayerControlActive() && !TutorialManager.isTutorialActive())
                    {
                        if (AchieveManager.isShowQueueEmpty())
                        {
                            destroyShowJob();
                        }

                        else
                        {
                            showAchieve(AchieveManager.getAchieveToShow());
                        }
                    }
                },
                    "ShowAchievesQueueJob", true);
            }
        }

        private void destroyShowJob()
        {
            GameContext.SecondaryTicker.Cancel(myShowQueueJob);
            myShowQueueJob = null;
        }

        protected override void onShow()
        {
            // Starting scale 0.6 and y -0.3 match the tweens' first values, so the window doesn't
            // jump when they begin.
            transform.localScale = new Vector3(0.6f, 0.6f, transform.localScale.z);
            PositionUtils.SetLocalPositionY(transform, -0.3f);
            if(myTween1 == null)
            {
                
                // Scale rises from 0.6 past 1 to 1.06, then settles back to 1.
                var sequence = new Tween[]
                {
                    new FloatTween
                    (
                        0.5f,
                        0.6f,
                        1.06f,
                        EaseCurves.EaseIn,

                        delegate (object value)
                        {
                            float scale = (float)value;
                            transform.localScale = new Vector3(scale, scale, transform.localScale.z);
                        },
                        false
                    ),
                    
                    new FloatTween
                    (
                        0.1f,
                        1.06f,
                        1f,
                        EaseCurves3.Calculate,

                        delegate (object value)
                        {
                            float scale = (float)value;
                            transform.localScale = new Vector3(scale, scale, transform.localScale.z);
                        },
                        false
                    )
                };

                myTween1 = new TweenSequence(sequence, false);
            }

            // Tweens are built on the first show and reset and re-added on later ones.
            myTween1.Reset();

            TweenManager.Add(myTween1);

            if(myTween2 == null)
            {

                // The y offset runs from -0.3 to 0 on top of myPositionOffset, so an offset y of 1
                // slides the window from 0.7 up to 1.
                myTween2 = new FloatTween
                (
                    0.5f,
                    -0.3f,
                    0f,
                    null,
                    delegate (object value)
                    {
                        transform.localPosition = new Vector3(myPositionOffset.x, myPositionOffset.y + (float)value, myPositionOffset.z);
                    },
                    false
                );
            }
            myTween2.Reset();
            TweenManager.Add(myTween2);

            // The colour effect is created once, and its starting colour is restored only then.
            if(myClickToContinueTextTween == null)
            {
                myClickToContinueText.getTextMesh().color = myClickToContinueTextColor;
                myClickToContinueTextTween = EffectFactory.TextColorEffect(myClickToContinueText, false, 1f, null);
            }

            TweenManager.Add(myClickToContinueTextTween);

            // Clicks dismiss the window only after AppConfig.TimeToShowAchieveFoundPopup, while
            // the OK button works at once. The listener is created on the first show and
            // re-enabled with listen() afterwards.
            myStartClickListenerJob = GameContext.PrimaryTicker.Add(AppConfig.TimeToShowAchieveFoundPopup, delegate
            {
                if (myClickEventListenerHolder == null)
                {
                    myClickEventListenerHolder = GameContext.Events.registerListener<MouseClickEvent>((MouseClickEvent clickEvent) => { cancelShow();});
                }
                else
                {
                    myClickEventListenerHolder.listen();
                }
            },"StartClickListenerJob");
        }

        /// <summary>
        /// Stops the tweens, re-enables the OK button, cancels a pending click-listener job and
        /// turns off the click listener.
        /// </summary>
        protected override void onHide()
        {
            if(myTween1 != null)
            {
                TweenManager.Remove(myTween1);
            }

            if(myTween2 != null)
            {
                TweenManager.Remove(myTween2);
            }

            if(myClickToContinueTextTween != null)
            {
                TweenManager.Remove(myClickToContinueTextTween);
            }

            if(myOkButton != null)
            {
                myOkButton.setEnabled(true);
            }

            GameContext.PrimaryTicker.Cancel(myStartClickListenerJob);
            
            if(myClickEventListenerHolder != null)
            {
                myClickEventListenerHolder.unlisten();
            }
        }
        
        public void showAchieve(Achieve achieve)
        {
            
            // Manuscript execution stays paused and the window counts as open until cancelShow
            // undoes both.
            ManuscriptEngine.allowExecution(false);
            ClickBlocker.isWindowOpened(true);
            
            myAchieveName.setText(achieve.getNameKey());

            float nameHeight = myAchieveName.getTextHeight();

            myAchieveDesc.setText(achieve.getDescriptionKey());

            float descHeight = myAchieveDesc.getTextHeight();

            // The description sits one name height below, and the name is raised by half the total
            // text height. Heights 0.2 and 0.4 put the description at y -0.2 and the name at 0.24
            // + 0.3 = 0.54.
            myAchieveDesc.transform.localPosition = new Vector3(0f, -nameHeight, -0.01f);

            float textHeight = nameHeight + descHeight;

            var namePosition = myAchieveName.transform.localPosition;
            myAchieveName.transform.localPosition = new Vector3(namePosition.x, 0.24f+textHeight/2f, namePosition.z);
            
            if(myCollectedAchievesText != null)
            {
                myCollectedAchievesText.setTextAsIs(string.Format(myCollectedString, AchieveManager.getCompletedAchievesCount() + "/" + AchieveManager.getAchievesCount()));
            }

            if(myAchieveIcon != null)
            {
                myAchieveIcon.setMesh(achieve.getIcon());
            }
            
            GameContext.SceneRouter.playSound("achiev_recieved", false, 8, false);
            showNow();
            // Set after showNow; it keeps the queue job from showing another achievement.
            isWindowShown = true;
        }

        public void cancelShow()
        {
            // Does nothing unless a window is shown, so a second call from the OK button, a click
            // or levelCompleted has no effect.
            if(isWindowShown)
            {
                hideNow();
                isWindowShown = false;
                ClickBlocker.isWindowOpened(false);
                ManuscriptEngine.allowExecution(true);
            }
        }
    }
}
