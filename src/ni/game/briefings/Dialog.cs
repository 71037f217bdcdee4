/*
 * Plays a scripted sequence of dialog frames in a popup window, one frame per timed job.
 * unSerialize fills the frame list from JSON. start shows the frame at myCurrentFrame and
 * schedules a PrimaryTicker job whose callback, startNextFrame, advances the index and calls start
 * again. The dialog therefore drives itself until the index passes the last frame, and then finish
 * tears everything down. The popup is opened on the first shown frame and reused for the rest, and
 * opening or closing the pause window pauses or resumes the pending job.
 */
using System;
using System.Collections.Generic;
using App.Jobs;
using Effects;
using ni.events;
using ni.game.based;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.game.briefings
{
    public class Dialog: DestroyGuard, ISerializable
    {
        private readonly List<DialogFrame> myFrames = new List<DialogFrame>();

        /// <summary>
        /// Index into myFrames of the frame that start shows next; startNextFrame increments it and
        /// resetCurrentFrame rewinds it to 0.
        /// </summary>
        private int myCurrentFrame;
        /// <summary>
        /// Pending ticker job that advances to the next frame; pause cancels it but keeps the
        /// reference, so resume can hand the same job back to the ticker.
        /// </summary>
        private Job myDialogJob;
        private DialogWindow myFramePopup;
        private string myName;
        private bool myIsPaused;
        /// <summary>
        /// Set by finish and never cleared in this class.
        /// </summary>
        public bool myIsFinished;
        private IListenerHolder myPauseWindowEventListener;

        private static readonly Str str_DataWindows_DialogScreen = Str.create("Data/Windows/DialogScreen");

        public Dialog(HookHandler destroyHandler = null): base(destroyHandler)
        {
        }

        public void serialize(JsonSerializer serializer)
        {
            serializer.add("name", myName);
            // The type field is always written as dialog; unSerialize does not read it back.
            serializer.add("type", "dialog");

            JsonSerializer.Array frames = serializer.addArray("frames");
            foreach (DialogFrame frame in myFrames)
            {
                frame.serialize(frames.addItem());
            }
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myName = serializer.getString("name", string.Empty);

            JsonSerializer.Array frames = serializer.getArray("frames");

            // Frames are appended in JSON order to whatever myFrames already holds, and
            // myCurrentFrame is not reset here.
            for (int i = 0; i < frames.size(); i++)
            {
                JsonSerializer frameJson = frames.getItem(i);
                DialogFrame dialogFrame = new DialogFrame();
                dialogFrame.unSerialize(frameJson);

                myFrames.Add(dialogFrame);
            }
        }

        public void start()
        {
            // While an editor is running no frame is shown; the pending job is cancelled and the
            // dialog stays where it is.
            if (GameContext.IsEditorRunning())
            {
                cancelJob();
                return;
            }

            if (myCurrentFrame < myFrames.Count)
            {
                // Maps the pause window opening to pause and closing to resume; finish unlistens
                // the holder stored in this field.
                myPauseWindowEventListener = GameContext.Events.registerListener<PauseWindowEvent>(delegate(PauseWindowEvent evt)
                {
                    if (evt.isOpen)
                        pause();
                    else
                        resume();
                });

                DialogFrame frame = myFrames[myCurrentFrame];

                // The popup is created only when the first frame is shown; later frames reuse it
                // and only change its resources and text.
                if (myFramePopup == null)
                {
                    myFramePopup = GameContext.Windows.openWindow<DialogWindow>(str_DataWindows_DialogScreen, WindowType.Popup, delegate(BaseObject baseObject)
                    {
                        return EffectFactory.ScaleWorldEffect(baseObject);
                    }
                    );

                    myFramePopup.setCurrentDialog(this);
                }

                // An empty background resource leaves the previous frame's background in place,
                // unlike the character slots below, which are hidden when empty.
                if (!Str.isNullOrEmpty(frame.myBackgroundRes))
                {
                    myFramePopup.setBackRes(frame.myBackgroundRes);
                }

                if (!Str.isNullOrEmpty(frame.myLeftRes))
                {
                    myFramePopup.setLeftCharacterRes(frame.myLeftRes);
                    myFramePopup.setLeftCharacterActive(true);
                }
                else
                {
                    myFramePopup.setLeftCharacterActive(false);
                }

                if (!Str.isNullOrEmpty(frame.myRightRes))
                {
                    myFramePopup.setRightCharacterRes(frame.myRightRes);
                    myFramePopup.setRightCharacterActive(true);
                }
                else
                {
                    myFramePopup.setRightCharacterActive(false);
                }

                // Only one speech box is shown: left text wins when both sides have text, right
                // text is used only when left is empty, and with neither the box is hidden.
                if (!string.IsNullOrEmpty(frame.myLeftText))
                {
                    myFramePopup.setCharacterText(frame.myLeftText, true);
                }
                else if(!string.IsNullOrEmpty(frame.myRightText))
                {
                    myFramePopup.setCharacterText(frame.myRightText, false);
                }
                else
                {
                    myFramePopup.hideTextBox();
                }

                // Frame times under 840 are replaced by 200, so a frame time of 500 waits 200,
                // while 840 or 1500 are used unchanged.
                int frameTime = frame.myTime;
                if (frameTime < 840)
                {
                    frameTime = 200;
                }

                // When this job fires, startNextFrame moves to the next frame and re-enters start,
                // which either shows that frame or calls finish once past the last one.
                myDialogJob = GameContext.PrimaryTicker.Add(frameTime, delegate
                {
                    startNextFrame();
                }, "DialogJob");
            }
            else
            {
                // Reached when myCurrentFrame is past the last frame, including an empty frame
                // list on the very first start.
                finish();
            }
        }

        /// <summary>
        /// Marks the dialog finished, closes the popup and stops listening to pause events before
        /// calling destroy.
        /// </summary>
        public void finish()
        {
            myIsFinished = true;

            if (myFramePopup != null)
            {
                myFramePopup.destroy();
            }

            if (myPauseWindowEventListener != null)
            {
                myPauseWindowEventListener.unlisten();
            }

            destroy();
        }

        public bool canStartNextFrame()
        {
            // ready for next frame if is not paused, 
            // frame popup was opened 
            // and if popup animation has been finished
            return !myIsPaused && myFramePopup != null && !myFramePopup.isAnyTweenWorking();
        }

        public void pause()
        {
            myIsPaused = true;
            GameContext.PrimaryTicker.Cancel(myDialogJob);
        }

        public void resume()
        {
            myIsPaused = false;
            GameContext.PrimaryTicker.Resume(myDialogJob);
        }

        public void startNextFrame()
        {
            myCurrentFrame++;
            start();
        }

        public int getCurrentFrame()
        {
            return myCurrentFrame;
        }

        public void resetCurrentFrame()
        {
            myCurrentFrame = 0;
        }

        /// <summary>
        /// Unlike pause, this drops the job reference after cancelling it.
        /// </summary>
        public void cancelJob()
        {
            if (myDialogJob != null)
            {
                GameContext.PrimaryTicker.Cancel(myDialogJob);
                myDialogJob = null;
            }
        }
    }
}
