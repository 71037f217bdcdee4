/*
 * Runs a science screen of three tabs, each listing three items, where the player spends science
 * points kept in GameContext.Stats to explore items. onCreated wires tab buttons to setPage and
 * explore buttons to a handler that checks the cost, animates the points text, deducts the points,
 * marks the item explored and saves stats. setPage redraws tabs, icons, costs and explore buttons
 * from the current stats, and the explore handler ends by calling it. An item's number is page
 * times three plus its slot, giving 0 to 8, which getScienceIconName and getItemCost map to icons
 * and costs.
 */
using ScreenEvents;
using Effects;
using ni.camera;
using App.Jobs;
using Alignments;
using egypt.logic;
using egypt.ui;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.achievements;
using ni.manuscript;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
    public class ScienceWindow : UIWindowBase
    {
        public ScienceWindow()
        {

        }

        protected override void onCreated()
        {
            base.onCreated();

            mySciencePointsText = getChildByName<TextObjectTMP>("SciencePointsText");
            myTextBarMultiline = getChildByName<Multiline>("TextBarMultiline");
            myInfoText = getChildByName<TextObjectTMP>("InfoText");
            EgyptUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);

            // Achievement listening starts with the window and is stopped by a destroy handler, so
            // the two are paired over the window's life.
            AchieveManager.startListen();
            addDestroyHandler(() => { AchieveManager.stopListen(); } );

            // A missing tab button leaves a null slot that setPage skips. Each click finds its
            // button's index by reference and opens that page.
            for (int i = 0; i < NUMBER_OF_TABS; ++i)
            {
                NIButtonMesh button = getChildByName<NIButtonMesh>("tab_button" + i);
                if (button != null)
                {
                    myTabButtons[i] = button;
                    button.addListener((NIButtonBaseMesh btn) =>
                    {
                        for (int j = 0; j < myTabButtons.Length; ++j)
                        {
                            if (myTabButtons[j] == btn)
                            {
                                setPage(j);
                                break;
                            }
                        }
                    });
                }
            }

            for (int i = 0; i < ITEMS_ON_PAGE; ++i)
            {
                myExploredTexts[i] = getChildByName<TextObjectTMP>("explored_text" + i);
                myScienceIcons[i]  = getChildByName<MeshAnimatorObject>("item_image" + i);
                myBackTabs[i] = getChildByName<MeshAnimatorObject>("back_tab" + i);

                NIButtonMesh exploreButton = getChildByName<NIButtonMesh>("explore_button" + i);
                if (exploreButton != null)
                {
                    myExploreButtons[i] = exploreButton;
                    myExploreButtonsTexts[i] = exploreButton.getChildByName<TextObjectTMP>("Text");
                    exploreButton.addListener((NIButtonBaseMesh btn) =>
                    {
                        // btnNum stays 0 if the clicked button is not in the array. With page 1
                        // and slot 2, itemNum is 1 * 3 + 2 = 5.
                        int btnNum = 0;
                        for (int j = 0; j < myExploreButtons.Length; ++j)
                        {
                            if (myExploreButtons[j] == btn)
                            {
                                btnNum = j;
                                break;
                            }
                        }

                        int itemNum = myPageNumber * ITEMS_ON_PAGE + btnNum;
                        // Points are stored per gameplay mode, under the mode name followed by
                        // _SCIENCE_POINTS.
                        string aName = GameContext.GetCurrentGameplayMode().String;
                        int sciencePoints = GameContext.Stats.getInt(aName + "_SCIENCE_POINTS");
                        if (sciencePoints >= getItemCost(itemNum))
                        {
                            if (mySciencePointsText != null)
                            {
                                // The first purchase adds a destroy handler that destroys
                                // whichever tween the field holds when the window is destroyed.
                                // Later purchases destroy the previous tween before replacing it,
                                // so at most one counter tween is live.
                                if (myCoinsTween == null)
                                {
                                    addDestroyHandler(() =>
                                    {
                                        myCoinsTween.destroy(false);
                                    });
                                }
                                else
                                {
                                    myCoinsTween.destroy(false);
                                }
                                // Counts the shown number down from the current points to what is
                                // left, e.g. from 120 to 70 for a cost of 50.
                                myCoinsTween = new FloatTween(1f, sciencePoints, sciencePoints - getItemCost(itemNum), EaseCurves3.Calculate, (value) =>
                                {
                                    mySciencePointsText.setTextAsIs(StringUtils.formatInt(TypeConvert.asInt(value)));
                                }, false);
                                TweenManager.Add(myCoinsTween);
                            }


                            // The deduction, explored flag and counter are written before the page
                            // is redrawn, and Save persists the stats straight away.
                            sciencePoints -= getItemCost(itemNum);
                            GameContext.Stats.setInt(aName + "_SCIENCE_POINTS", sciencePoints);
                            GameContext.Stats.setBool(aName + "_SCIENCE_EXPLORED_" + itemNum, true);
                            GameContext.Stats.Save(false);
                            // Increments a per-item logic variable named from the item number,
                            // e.g. global.science5.explore.counter.
                            GameContext.GameLogic.getVariable(Str.create("global.science" + itemNum + ".explore.counter")).inc(1);
                            GameContext.SceneRouter.playSound("achiev_recieved", false, 8, false);

                            var compass = getChildByName<MeshAnimatorObject>("compass");
                            if (compass != null)
                            {
                                // The spin tween is built once for the compass and reset on each
                                // purchase.
                                if (myCompassTween == null)
                                {
                                    myCompassTween = EffectFactory.SpinScaleEffect(compass);
                                }
                                myCompassTween.Reset();
                                TweenManager.Add(myCompassTween);
                            }
                        }
                        // Runs on every click, affordable or not, so buttons and texts reflect the
                        // latest points.
                        setPage(myPageNumber);
                    });
                }
            }

            EgyptLogicHelper.setTotalCoinsText(mySciencePointsText);
            
            // Opens the first page after all arrays are filled, since setPage reads them.
            setPage(0);
        }

        protected override void onChangeScreenSize(ResolutionChangedEvent evt)
        {
            base.onChangeScreenSize(evt);

            EgyptUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText, -1f);
            
            // Stretches the blur background horizontally only when the screen is wider: vertex 2's
            // x is taken as the background's maximum x, and a screen edge of 6 against 5 gives
            // scale 1.2. Both transform and TransformDataComponent get the scale.
            var background = getChildByName("createBlurScreen");
            if (background != null)
            {
                var vertices = background.GetComponent<MeshFilter>().mesh.vertices;
                var maxBgX = vertices[2].x;
                var maxScreenX = CameraUtils.getMaxX();
                var scaleX = maxScreenX > maxBgX ? maxScreenX / maxBgX : 1;
                background.transform.localScale = new Vector3(scaleX, 1, 1);
                background.TransformDataComponent.setScaleX(scaleX);
            }
        }

        public void setPage(int pageNumber)
        {
           myPageNumber = pageNumber;

           // The selected tab hides its button and shows its back tab at z -0.21; every other tab
           // shows its button and hides its back tab. A page number outside 0 to 2 leaves no tab
           // selected.
           for (int i = 0; i < NUMBER_OF_TABS; ++i)
           {
               NIButtonMesh button = myTabButtons[i];
               MeshAnimatorObject tab = myBackTabs[i];
               if (i == pageNumber)
               {
                   if (button != null)
                   {
                       button.setActive(false);
                   }
                   if (tab != null)
                   {
                       PositionUtils.SetLocalPositionZ(tab.gameObject.transform, -0.21f);
                       tab.setActive(true);
                   }
               }
               else
               {
                   if (button != null)
                   {
                       button.setActive(true);
                   }
                   if (tab != null)
                   {
                       tab.setActive(false);
                   }
               }
           }

           string playerStr = GameContext.GetCurrentGameplayMode().String;
           int sciencePoints = GameContext.Stats.getInt(playerStr + "_SCIENCE_POINTS");
           // Each slot is filled for item page * 3 + slot; name and description use text keys
           // built from that number.
           for (int i = 0; i < ITEMS_ON_PAGE; ++i)
           {
               int itemNum = pageNumber * ITEMS_ON_PAGE + i;
               setText("item_name" + i, "%SCIENCE_ITEM" + itemNum + "%", string.Empty);
               bool isExplored = EgyptLogicHelper.isScienceItemExplored(itemNum);
               myScienceIcons[i].setMesh(getScienceIconName(itemNum));
               // Unexplored items show their icon at 0.3 alpha.
               if (isExplored)
               {
                   myScienceIcons[i].myMeshAnimator.rendererHolder.setAlpha(1f);
               }
               else
               {
                   myScienceIcons[i].myMeshAnimator.rendererHolder.setAlpha(0.3f);
               }
               setTextAsIs("item_cost" + i, getItemCost(itemNum).ToString());
               setText("item_desc" + i, "%SCIENCE_ITEM_DESC" + itemNum + "%", string.Empty);

               NIButtonMesh exploreButton = myExploreButtons[i];
               if (exploreButton != null)
               {
                   TextObjectTMP exploredText = myExploredTexts[i];
                   // Explored items swap the button for the explored text. Unexplored ones keep
                   // the button, enabled only when the points cover the cost, with its text faded
                   // to 0.65 alpha when disabled.
                   if (isExplored)
                   {
                       exploreButton.setActive(false);
                       if (exploredText != null)
                       {
                           exploredText.setActive(true);
                       }
                   }
                   else
                   {
                       exploreButton.setActive(true);
                       if (exploredText != null)
                       {
                           exploredText.setActive(false);
                       }
                       if (sciencePoints < getItemCost(itemNum))
                       {
                           exploreButton.setEnabled(false);
                           myExploreButtonsTexts[i].setAlpha(0.65f);
                       }
                       else
                       {
                           exploreButton.setEnabled(true);
                           myExploreButtonsTexts[i].setAlpha(1f);
                       }
                   }
               }
           }
        }

        /// <summary>
        /// The icon order does not follow the item order, e.g. item 0 uses scienceico5. Any number
        /// outside 0 to 8 gives Str.Empty.
        /// </summary>
        private Str getScienceIconName(int itemNum)
        {
            switch (itemNum)
            {
                case 0: return str_scienceico5;
                case 1: return str_scienceico2;
                case 2: return str_scienceico4;
                case 3: return str_scienceico6;
                case 4: return str_scienceico3;
                case 5: return str_scienceico8;
                case 6: return str_scienceico0;
                case 7: return str_scienceico7;
                case 8: return str_scienceico1;                
            }
            return Str.Empty;
        }

        /// <summary>
        /// Costs come from AppConfig per item. Any number outside 0 to 8 costs 0, which the explore
        /// check always treats as affordable.
        /// </summary>
        private int getItemCost(int itemNum)
        {
            switch (itemNum)
            {
                case 0: return AppConfig.ScienceItemCost0;
                case 1: return AppConfig.ScienceItemCost1;
                case 2: return AppConfig.ScienceItemCost2;
                case 3: return AppConfig.ScienceItemCost3;
                case 4: return AppConfig.ScienceItemCost4;
                case 5: return AppConfig.ScienceItemCost5;
                case 6: return AppConfig.ScienceItemCost6;
                case 7: return AppConfig.ScienceItemCost7;
                case 8: return AppConfig.ScienceItemCost8;
            }
            return 0;
        }

        /// <summary>
        /// Places the logo and back button through EgyptUIHelper instead of the base positions.
        /// </summary>
        protected override void setLogoPosition()
        {
            EgyptUIHelper.setSmallLogoPosition(myLogo);
        }

        protected override void setBackButtonPosition()
        {
            EgyptUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
        
        /// <summary>
        /// Page whose items are shown; the explore handler reads it to turn a slot into an item
        /// number.
        /// </summary>
        private int myPageNumber;
        private NIButtonMesh[] myTabButtons = new NIButtonMesh[NUMBER_OF_TABS];
        private MeshAnimatorObject[] myScienceIcons = new MeshAnimatorObject[ITEMS_ON_PAGE];
        private MeshAnimatorObject[] myBackTabs = new MeshAnimatorObject[NUMBER_OF_TABS];
        private NIButtonMesh[] myExploreButtons = new NIButtonMesh[ITEMS_ON_PAGE];
        private TextObjectTMP[] myExploreButtonsTexts = new TextObjectTMP[ITEMS_ON_PAGE];
        private TextObjectTMP[] myExploredTexts = new TextObjectTMP[ITEMS_ON_PAGE];
        private Tween myCompassTween;
        private Tween myCoinsTween;
        private TextObjectTMP mySciencePointsText;
        private Multiline myTextBarMultiline;
        private TextObjectTMP myInfoText;

        /// <summary>
        /// Together these size the arrays and the item numbering, nine items in all, matching the
        /// cases in getScienceIconName and getItemCost.
        /// </summary>
        private const int NUMBER_OF_TABS = 3;
        private const int ITEMS_ON_PAGE = 3;

        private static readonly Str str_scienceico0 = Str.create("scienceico0");
        private static readonly Str str_scienceico1 = Str.create("scienceico1");
        private static readonly Str str_scienceico2 = Str.create("scienceico2");
        private static readonly Str str_scienceico3 = Str.create("scienceico3");
        private static readonly Str str_scienceico4 = Str.create("scienceico4");
        private static readonly Str str_scienceico5 = Str.create("scienceico5");
        private static readonly Str str_scienceico6 = Str.create("scienceico6");
        private static readonly Str str_scienceico7 = Str.create("scienceico7");
        private static readonly Str str_scienceico8 = Str.create("scienceico8");
    }
}
