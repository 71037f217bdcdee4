/*
 * Shows a message window that plays a scroll sound when created, hooks its OK button to close it,
 * and announces itself with a "messageGodBoxCreated" action event. Pressing OK plays a second
 * scroll sound and destroys the window.
 */
using App.Jobs;
using egypt.logic;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.ui;

namespace App.DebugTools
{
    public class GodBoxMessageWindow : UIWindowBaseObject
    {
        public GodBoxMessageWindow() : base()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();
            GameContext.SceneRouter.playSound("flying scrolls", false, 8, false);
            NIButton OK_Button = getChildByName<NIButton>("OK_btn");
            // The OK button is optional; if no child named OK_btn exists, the window gets no close
            // handler.
            if (OK_Button != null)
            {
                OK_Button.addListener(this.onOkPressed);
            }
            GameContext.Events.fireEvent(new ActionEvent("messageGodBoxCreated"));
        }

        private void onOkPressed(NIButtonBase p)
        {
            GameContext.SceneRouter.playSound("flying scrolls_1", false, 8, false);
            this.destroy();
        }
    }
}
