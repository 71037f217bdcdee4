/*
 * Shows a credits list built from localization. It counts the consecutive %CREDITS_n% keys that
 * have a translation, fills a one-column grid inside the slide area with one line per key, and
 * runs a looping tween that moves the slide content. onCreated must look up the slider before
 * setup uses it.
 */
using App.Jobs;
using Effects;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using ScreenEvents;

namespace ni.ui
{
    public class AuthorsWindow : UIWindowBase
    {
        private NISlideArea mySlider;
        private uint myItemsCount;

        public AuthorsWindow()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();

            mySlider = getChildByName<NISlideArea>("NISlideArea");
            myItemsCount = getItemsCount();
            setup();
        }

        public void setBackButtonAction(string action)
        {
            getChildByName<NIButtonMesh>("BackButton").BUTTON_ACTION = action;
        }

        /// <summary>
        /// Probes %CREDITS_1%, %CREDITS_2% and so on until Localize hands a key back unchanged,
        /// which means no text exists for it. With keys 1, 2 and 4 present the result is 2; with
        /// none it is 0.
        /// </summary>
        private uint getItemsCount()
        {
            uint count = 0;
            while (true)
            {
                string curText = GameContext.Platform.Localize(Str.create("%CREDITS_" + (count + 1) + "%"));
                if (curText == "%CREDITS_" + (count + 1) + "%")
                    break;

                count++;
            }
            return count;
        }

        private void setup()
        {
            IGridLayout gridLayout = mySlider.getContentContainer();
            gridLayout.setGridItemTemplate("Data/Windows/AuthorsBoxLine");
            gridLayout.setParameters(1, 0, 0.1f, 0.1f);
            // Grid ids start at 0, so item 0 shows %CREDITS_1%.
            gridLayout.setup(myItemsCount, delegate (int id, IWindowControl item)
            {
                ((BaseObject)item).setText("lineText", "%CREDITS_" + (id + 1) + "%", string.Empty);
            });

            // Setup tween!
            Tween creditsTween = new TweenSequence(new FloatTween(myItemsCount * 1.2f,
                0.0f, 1.0f, EaseCurves3.Calculate, delegate (object value)
            {
                // The tween can outlive the slider, so each step checks that the slider is still
                // alive before moving its content.
                if (mySlider != null && mySlider.isAlive())
                    mySlider.setContentPosition((float)value);
            }, false), false).SetLooping(true);

            TweenManager.Add(creditsTween);

            // Ties the lifetime of the looping tween to this window.
            addDestroyHandler(delegate
            {
                creditsTween.destroy(false);
            }, null);
        }
    }
}
