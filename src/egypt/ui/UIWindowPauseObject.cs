/*
 * Runs the pause window. Showing it clears LevelManager.InLevel, blocks clicks, fires a pause
 * event and opens the window with fog. Closing it hides the window, restores the tutorial script
 * state and fires the unpause event through a ticker job. onHide releases the click blocker and
 * re-enables the continue button.
 */
using App.Cheats;
using App.Jobs;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.manuscript;
using ni.ui;
using ni.game.based.text;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
    public class UIWindowPauseObject : UIWindowBase
    {
        public UIWindowPauseObject()
        {

        }

        protected override void onCreated()
        {
            base.onCreated();

            myContinueButton = this.getChildByName<NIButtonMesh>("ContinueButton");
            if (myContinueButton != null)
            {
                myContinueButton.addListener(
                    (NIButtonBaseMesh evt) =>
                    {
                        closeWindow();
                    }
                    );
            }

            myReplayButton = getChildByName<NIButtonMesh>("ReplayButton");

            // When a level unloads, the window is hidden so the click blocker is released.
            GameContext.Events.registerListener<LevelUnLoadedEvent>((evt) =>
            {
                hideNow();
            });
        }
        
        public override void showNow()
        {
            LevelManager.InLevel = false;
            ClickBlocker.setActive(true);
            GameContext.Events.fireEvent(new PauseWindowEvent(true));
            LogicHelper.removeDarkenFromWindow(this);

            // The window is registered as a system window, and onShow runs, only inside the
            // callback once the fog open completes.
            GameContext.Windows.openWithFog(this, () =>
                {
                    GameContext.Windows.addWindow(this, WindowType.System);
                    onShow();
                });
        }

        protected override void onHide()
        {
            base.onHide();
            if (myContinueButton != null)
            {
                myContinueButton.setEnabled(true);
            }
            ClickBlocker.setActive(false);
        }

        protected override void onShow()
        {
            base.onShow();

            if (myReplayButton != null)
            {
                LevelObject currentLevel = LevelObject.getLevelObject();
                if (currentLevel != null)
                {
                    int levelNum = currentLevel.getLevelNum();
                    // Replay is enabled only for level numbers of 1 or more; with no current level
                    // the button keeps its previous state.
                    myReplayButton.setEnabled(levelNum >= 1);
                }
            }
        }

        private void closeWindow()
        {
            hideNow();
            
            // Tutorial scripts get back the state saved in OptionsWindow.lastTutorialScriptsState.
            ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, OptionsWindow.lastTutorialScriptsState);

            // The unpause event is queued on the primary ticker with 0 rather than fired at once,
            // so it comes after the hide has run.
            GameContext.PrimaryTicker.Add(0, new JobCallback(() =>
            {
                GameContext.Events.fireEvent(new PauseWindowEvent(false));
            }), "FirePauseWindowEventJob", false, 0);
        }

        private NIButtonMesh myContinueButton;
        private NIButtonMesh myReplayButton;
    }
}
