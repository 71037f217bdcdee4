/*
 * Level map menu window: on creation it finds its child meshes and buttons by name, lays them out
 * against the camera edges, centres a scrollable background map on the level to play, and wires up
 * the hover popups, the play button and the bonus buttons. The two info popups are static, so
 * every window instance shares them and only hides and refills them. Each update scrolls the
 * background while the mouse is near a screen edge. setBackPosition is the single place that
 * clamps the map and records whether it moved, and onUpdateEvent reads that flag to hide the level
 * popup. onSetActive re-checks bonus availability and restarts the glow tweens each time the
 * window is shown.
 */
using System;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Effects;
using egypt.logic;
using ScreenEvents;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.serialization;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
    /// <summary>
    /// Factory through which the generic BaseObjectFabric creates EgyptMapWindow instances.
    /// </summary>
    public class EgyptMapWindowFabric : BaseObjectFabric<EgyptMapWindow>
    {
        
        public EgyptMapWindowFabric() : base(false, true)
        {            
        }
        
    }
    
    /// <summary>
    /// Окно меню с картой уровней
    /// </summary>
	public class EgyptMapWindow : MapWindow
	{        
        /// <summary>
        /// Localization key for the footer text, which is formatted with the passed-level count and
        /// the total level count.
        /// </summary>
        private static readonly Str PASSED_LEVELS = Str.create("%passed_levels%");
        
        /// <summary>
        /// Multiplier on the scroll step; with 1, the map moves by the mouse's distance past the
        /// still zone times the frame time.
        /// </summary>
        private const float SCROLL_MAX_SPEED = 1f;
		/// <summary>
		/// Half-width, in world units, of the central area where the mouse causes no horizontal
		/// scrolling.
		/// </summary>
		private const float SCROLL_STILL_ZONE_X = 5.4f;
		private const float SCROLL_STILL_ZONE_Y = 3.6f;
		/// <summary>
		/// Full size of the background map in world units; half of it bounds how far the map may be
		/// offset.
		/// </summary>
		private const float BACK_MAP_SIZE_X = 36.8f;
		private const float BACK_MAP_SIZE_Y = 19.2f;
		private MeshAnimatorObject myBackMap = null;
        private Multiline myTextBarMultiline = null;
        private NIButtonMesh myPlayButton = null;
        private Tween myPlayButtonBlinkingTween = null;
        
        private NIButtonMesh myScienceButton = null;
        private TextObjectTMP mySciencePointsText = null;
        private NIButtonMesh myGiftsButton = null;
        private Tween myGiftsButtonBlinkingTween = null;

        private LevelCraftPanel myLevelCraftPanel = null;

        
        private TextObjectTMP myInfoText = null;
        /// <summary>
        /// Largest allowed absolute offset of the background map on each axis, recomputed by
        /// initBack from the camera extents.
        /// </summary>
        private float myAvailableBackOffsetX;
        private float myAvailableBackOffsetY;

        private readonly Str myMapIconOpen = Str.create("gmico0");
        /// <summary>
        /// The locked icon uses the same name as the open icon, so only the current level gets a
        /// different icon.
        /// </summary>
        private readonly Str myMapIconLocked = Str.create("gmico0");
        private readonly Str myMapIconCurrent = Str.create("gmico1");

        protected override Str mapIconOpen
        {
            get { return myMapIconOpen; }
        }

        protected override Str mapIconLocked
        {
            get { return myMapIconLocked; }
        }

        protected override Str mapIconCurrent
        {
            get { return myMapIconCurrent; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public EgyptMapWindow() : base()
        {
        }

        /// <summary>
        /// Cleared while the tutorial variable is positive, so hovering over the science or gifts
        /// button shows no popup then.
        /// </summary>
        private bool myIsBonusButtonInfoPopupShowEnabled = true;
        /// <summary>
        /// Static and created only once, then kept as a root child of the game context, so later
        /// map windows reuse it.
        /// </summary>
        private static BonusButtonInfoPopup myBonusButtonInfoPopup = null;
        

        protected override void onCreated()
        {
            base.onCreated();
            
            // Children are looked up by their names in the loaded layout; a lookup may return
            // null, which later steps check for some of them.
            myLogo = getChildByName<MeshAnimatorObject>("Logo");
            myBackMap = getChildByName<MeshAnimatorObject>("BackMap");
            myTextBarMultiline = getChildByName<Multiline>("TextBarMultiline");
            myInfoText = getChildByName<TextObjectTMP>("InfoText");
            
            
            setLogoPosition();
            // Sizes the footer bar to the text width; on creation this runs before the text is
            // filled in below, and a screen-size change runs it again.
            EgyptUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
            
            if (myMapInfoPopup == null)
            {
                myMapInfoPopup = BaseObject.createObject<MapInfoPopup>();
                myMapInfoPopup.initialize(AppConfig.MapInfoPopupShowTimeout, AppConfig.MapInfoPopupHideTimeout, 0.25f);
                GameContext.AddRootChild(myMapInfoPopup);
            }
            // Hidden immediately because a popup left over from a previous window instance may
            // still be visible.
            myMapInfoPopup.hidePopup(true);            

            if (myBonusButtonInfoPopup == null)
            {
                myBonusButtonInfoPopup = BaseObject.createObject<BonusButtonInfoPopup>();
                myBonusButtonInfoPopup.initialize(AppConfig.MapInfoPopupShowTimeout, AppConfig.MapInfoPopupHideTimeout, 0.25f);
                GameContext.AddRootChild(myBonusButtonInfoPopup);
            }
            myBonusButtonInfoPopup.hidePopup(true);            
            
            myIsPlayButtonPressed = false;
            
            // Computes the scroll limits and centres the map on the level to play, so the level
            // buttons configured next already sit on a positioned map.
            initBack();
            
            string infoText = GameContext.Platform.Localize(PASSED_LEVELS);
            // The total is the extra-mode level count when extra mode is on, otherwise the normal
            // level count.
            infoText = string.Format(infoText, StringUtils.formatAsInt(LogicHelper.getPassedLevelsCount()), (LogicHelper.isExtraMode()
                                            ? AppConfig2.GetExtraLevelsNumber()
                                            : AppConfig2.GetLevelsNumber()).ToString());
            myInfoText.setTextAsIs(infoText);
            
            int levelToPlay = LogicHelper.getLevelToPlay();
            myFirstNotPassedLevel = LogicHelper.getFirstNotPassedLevel();
            // Visits every descendant button and configures only those whose names start with
            // PlayLevelButton; returning true keeps the iteration going.
            forEachChildren<NIButtonMesh>((child) =>
            {
                if (child.name.StartsWith("PlayLevelButton"))
                {
                    setLevelButtonState((NIButtonMesh) child, levelToPlay);
                }
                return true;
            }, true);
            
            myScienceButton = getChildByName<NIButtonMesh>("ScienceButton");
            if (myScienceButton != null)
            {
                // Availability is captured once here, so the hover text below keeps using this
                // value even after onSetActive re-enables the button.
                bool isScienceButtonAvailable = isScienceAvailable();
                myScienceButton.setEnabled(isScienceButtonAvailable);
                
                myScienceButton.addOnHoverEnterDelegate(() =>
                {
                    // Map scrolling stops while the pointer is over the button, so the map does
                    // not slide under it, and resumes on hover leave.
                    isMapScrollLocked = true;
                    if (myIsBonusButtonInfoPopupShowEnabled)
                    {
                        myBonusButtonInfoPopup.hidePopup(true);
                        myBonusButtonInfoPopup.setTexts(isScienceButtonAvailable ? "%science_btn%" : "%science_unavailable%");

                        var position = myScienceButton.transform.position;
                        // The popup appears 2 world units below the button, at the button's own
                        // depth.
                        myBonusButtonInfoPopup.showPopup(new Vector3(
                            position.x,
                            position.y - 2f,
                            position.z));
                    }
                });
                myScienceButton.addOnHoverLeaveDelegate(() =>
                {
                    isMapScrollLocked = false;
                    myBonusButtonInfoPopup.hidePopup(false);
                });
            }
            
            mySciencePointsText = getChildByName<TextObjectTMP>("SciencePointsText");
            
            myGiftsButton = getChildByName<NIButtonMesh>("GiftsButton");
            if (myGiftsButton != null)
            {
                bool isGiftsButtonAvailable = isGiftsAvailable();
                myGiftsButton.setEnabled(isGiftsButtonAvailable);
                
                myGiftsButton.addOnHoverEnterDelegate(() =>
                {
                    isMapScrollLocked = true;
                    if (myIsBonusButtonInfoPopupShowEnabled)
                    {
                        myBonusButtonInfoPopup.hidePopup(true);
                        myBonusButtonInfoPopup.setTexts(isGiftsButtonAvailable ? "%pharaon_gifts_btn%" : "%pharaon_gifts_unavailable%");
					
						var position = myGiftsButton.transform.position;
					    myBonusButtonInfoPopup.showPopup(new Vector3(
					        position.x,
					        position.y - 2f,
					        position.z));
                    }
                });
                myGiftsButton.addOnHoverLeaveDelegate(() =>
                {
                    isMapScrollLocked = false;
                    myBonusButtonInfoPopup.hidePopup(false);
                });
            }
            
            myPlayButton = getChildByName<NIButtonMesh>("PlayButton");
            if (myPlayButton != null)
            {
                myPlayButton.addListener(btn =>
                                         {
                                             
                                             // Guard so that repeated clicks start the level only
                                             // once; lockAllButtons also blocks the other buttons
                                             // once the level is launching.
                                             if (!myIsPlayButtonPressed)
                                             {
                                                 myIsPlayButtonPressed = true;
                                                 lockAllButtons();
                                                 
                                                 (GameContext.BootManager() as EgyptBootManager).playLevel(LogicHelper.getLevelToPlay().ToString());
                                             }
                                         });
            }
            
            setPlayButtonPosition();

            CalcVarBase tutorialVar = GameContext.GameLogic.getVariable(SystemStrings.str_IsTutorialActive);
            // The listener id is kept so that the destroy handler below can unregister this
            // closure, which captures the window.
            ulong tutorialVarListenerId = tutorialVar.addValueListener((calcVar, oldValue, newValue) =>
            {
                float value = TypeConvert.asFloat(newValue);
                // Any positive value counts as an active tutorial, which hides both popups and
                // stops the bonus popup from showing again.
                if (value > 0)
                {
                    myMapInfoPopup.hidePopup(true);
                    myBonusButtonInfoPopup.hidePopup(true);
                    myIsBonusButtonInfoPopupShowEnabled = false;
                }
                else
                {
                    myIsBonusButtonInfoPopupShowEnabled = true;
                }
            });
            
            myLevelCraftPanel = GameContext.Windows.createAsControl<LevelCraftPanel>("EgyptMapWindow_LevelCraftPanel");
            myLevelCraftPanel.loadFromFile(EgyptStrings.str_LevelCraftPanelPath);
            // Added at z -1.1 relative to the window, then moved to the right camera edge.
            addChild(myLevelCraftPanel, new Vector3(0f, 0f, -1.1f));
            EgyptUIHelper.setLevelCraftPanelPosition(myLevelCraftPanel);
            // The panel runs on its own clock rather than gameplay time; initialize is called only
            // after it is loaded, attached and positioned.
            myLevelCraftPanel.isUseGameplayTime = false;
            myLevelCraftPanel.initialize();
            
            // The popups are static and outlive this window, so they are hidden explicitly here.
            addDestroyHandler(() =>
            {
                myMapInfoPopup.hidePopup(true);
                myBonusButtonInfoPopup.hidePopup(true);
                
                tutorialVar.removeValueListener(tutorialVarListenerId);
                
                LogicHelper.destroyTween(myPlayButtonBlinkingTween);
                // Resets the variables pharaongift0 through pharaongift19 to 0; onSetActive sets
                // them again for gifts that are found but not yet shown.
                for (int i = 0; i < 20; i++)
                {
                    GameContext.GameLogic.setVariableValue(Str.create("pharaongift"+i), 0);
                }
                LogicHelper.destroyTween(myGiftsButtonBlinkingTween);
            });
            
            // The map sound is skipped only when the recorded entry action is coming back from the
            // lobby.
            if (GameContext.Stats.getString("LAST_MAP_ENTER_ACTION") != "GOTO_MAP_FROM_LOBBY")
            {
                GameContext.SceneRouter.playSound("map_play", false, 8, false);
            }
            
            myPharaonMeshAnimatorObject = getChildByName<MeshAnimatorObject>("pharaoh");
            if (myPharaonMeshAnimatorObject != null)
            {
                // Starts the idle loop: each end of an animation calls onPharaonEndAnimation,
                // which switches sequence.
                myPharaonMeshAnimatorObject.myMeshAnimator.setEndAnimationHook(onPharaonEndAnimation);
            }
            
            // Runs the show logic once at creation: button enabling, glow tweens and the coin
            // text.
            onSetActive(true);
        }

        private bool isScienceAvailable()
        {
            // In debug mode with cheats on, the feature is always available.
            if (AppConfig2.IsDebugMode() && AppConfig2.IsCheatMode())
            {
                return true;
            }
            
            // Otherwise it depends on progress: with a threshold of 5, a first not-passed level of
            // 5 or higher makes it available.
            return LogicHelper.getFirstNotPassedLevel() >= AppConfig.ScienceAvailableFromLevel;
        }
        
        private bool isGiftsAvailable()
        {
            if (AppConfig2.IsDebugMode() && AppConfig2.IsCheatMode())
            {
                return true;
            }
            
            return LogicHelper.getFirstNotPassedLevel() >= AppConfig.GiftsAvailableFromLevel;
        }

        private MeshAnimatorObject myPharaonMeshAnimatorObject = null;
        /// <summary>
        /// Alternates the pharaoh between idle0 and idle1; any other current sequence switches to
        /// idle0. The hook is registered again after each switch.
        /// </summary>
        private void onPharaonEndAnimation()
        {
            if (myPharaonMeshAnimatorObject != null)
            {
                if (myPharaonMeshAnimatorObject.myMeshAnimator.getCurrentSequenceName() == SystemStrings.str_idle0)
                {
                    myPharaonMeshAnimatorObject.setSequence(SystemStrings.str_idle1);
                }
                else
                {
                    myPharaonMeshAnimatorObject.setSequence(SystemStrings.str_idle0);
                }
                
                myPharaonMeshAnimatorObject.myMeshAnimator.setEndAnimationHook(onPharaonEndAnimation);
            }
        }

        private static readonly Str str_highlightName = Str.create("effectsphere1rotate");
        /// <summary>
        /// Hue, saturation, brightness and alpha applied to a level button while it is hovered.
        /// </summary>
        private static readonly Vector4 hoverHSBA = new Vector4(0f, 0f, 0.3f, 1f);
        /// <summary>
        /// Установка состояния кнопки уровня
        /// </summary>
        /// <param name="b">кнопка уровня</param>
        /// <param name="levelToPlay">номер текущего уровня</param>
        protected override void setLevelButtonState(NIButtonMesh b, int levelToPlay)
		{
			base.setLevelButtonState(b, levelToPlay);			
			// Skips the 15-character "PlayLevelButton" prefix, so "PlayLevelButton12" yields "12";
			// a suffix that does not parse leaves 0, and such buttons get no highlight or hover
			// handling.
			string levelNumStr = b.name.Substring(15);
			int levelNum = 0;
			int.TryParse(levelNumStr, out levelNum);
			if (levelNum > 0)
			{
				if (levelNum == levelToPlay)
				{
					//Выделяем полем
					GameContext.PrimaryTicker.Add(0, delegate
					                                                               {
					                                                                   EntityBase highLightMesh = new MeshAnimatorSerializer(str_highlightName, SystemStrings.str_idle0).createEntity(null);
					                                                                   TransformComponent highLightTransform = highLightMesh.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
					                                                                   StopHandlerComponent stopHandlerComponent = highLightMesh.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
					                                                                   stopHandlerComponent.isForced = false;
					
					                                                                   TransformComponent buttonTransform = b.TransformDataComponent;
					                                                                   // Placed slightly left of and 0.6 below the button,
					                                                                   // with z raised by 0.001 so that it sorts relative
					                                                                   // to the button, then flattened to 0.6 of its
					                                                                   // height.
					                                                                   myBackMap.addChild(highLightTransform.getBaseObject(), new Vector3(buttonTransform.x - 0.02f, buttonTransform.y - 0.6f, buttonTransform.z + 0.001f));
					                                                                   highLightTransform.setScale(1f, 0.6f);
					                                                               }, "highlight button");
				}
				
				b.addOnHoverEnterDelegate(delegate
				                          {
				                              b.myMeshAnimator.rendererHolder.setHSBA(hoverHSBA);
				                              // Hidden first so a popup from another button is
				                              // closed before the new text is set; once play is
				                              // pressed, no new popup is shown.
				                              myMapInfoPopup.hidePopup(true);
				                              if (!myIsPlayButtonPressed)
				                              {
				                                  myMapInfoPopup.setTexts(levelNum);
				                                  var lastPos = b._sys_transform.position;
				                                  // Uses the button's world x and y but z 100.
				                                  myMapInfoPopup.showPopup(new Vector3(lastPos.x, lastPos.y, 100f));
				                              }
				                          });
				b.addOnHoverLeaveDelegate(delegate
				                          {
				                              b.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
				                              myMapInfoPopup.hidePopup(false);
				                          });
			}
		}
		
		/// <summary>
		/// Установка позиции логотипа
		/// </summary>
		protected override void setLogoPosition()
        {
			EgyptUIHelper.setSmallLogoPosition(myLogo);
        }
		
        /// <summary>
        /// Обработка смены размеров экрана
        /// </summary>
        /// <param name="evt">событие смены размера экрана</param>
		protected override void onChangeScreenSize(ResolutionChangedEvent evt)
		{
			base.onChangeScreenSize(evt);
			EgyptUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText);
			// Recomputes the scroll limits for the new camera extents and re-centres the map on
			// the level to play, so the current scroll offset is discarded.
			initBack();
			setPlayButtonPosition();
			EgyptUIHelper.setLevelCraftPanelPosition(myLevelCraftPanel);
		}
		
		
		/// <summary>
		/// Обновление события
		/// </summary>
		protected override void onUpdateEvent()
        {
			updateMapScroll();
            // The level popup is anchored to a fixed position, so it is closed as soon as the map
            // scrolls under it.
            if (isMapWasMoved && myMapInfoPopup.isActive())
            {
                myMapInfoPopup.hidePopup(true);
            }
        }
		
		/// <summary>
		/// Смена состояния объекта (вкл/выкл)
		/// </summary>
		/// <param name="isActive">флаг состояния объекта: true - вкл, false - выкл</param>
		protected override void onSetActive(bool isActive)
		{
			base.onSetActive(isActive);
			
			if (isActive)
			{
                // The gift scan and the gifts glow below run only when the science button exists.
                if (myScienceButton != null)
                {
                    myScienceButton.setEnabled(isScienceAvailable());
                    bool needBlinkGiftsButton = false;
                    for (int i = 0; i < 20; i++)
                    {
                        if (EgyptLogicHelper.isGiftFound(i.ToString()) && !EgyptLogicHelper.isGiftShown(i))
                        {
                            // Writing 0 and then 1 means the variable really changes to 1 even if
                            // it already held 1.
                            GameContext.GameLogic.setVariableValue(Str.create("pharaongift" + i), 0);
                            GameContext.GameLogic.setVariableValue(Str.create("pharaongift" + i), 1);
                            needBlinkGiftsButton = true;
                        }
                    }

                    if (needBlinkGiftsButton)
                    {
                        if (myGiftsButtonBlinkingTween == null)
                        {
                            var myMeshAnimator = myGiftsButton.myMeshAnimator;
                            myGiftsButtonBlinkingTween = EffectFactory.GlowEffect(myMeshAnimator, false);
                        }
                        // The tween is reused across activations: it is created once, rewound, and
                        // handed to the tween manager again.
                        myGiftsButtonBlinkingTween.Reset();
                        TweenManager.Add(myGiftsButtonBlinkingTween);
                        // A new destroy handler is added on every activation; destroying the tween
                        // again is how each one cleans up.
                        myGiftsButton.addDestroyHandler(() =>
                        {
                            LogicHelper.destroyTween(myGiftsButtonBlinkingTween);
                        });
                    }
                    else
                    {
                        // Stops the glow when no found gift is still waiting to be shown.
                        LogicHelper.destroyTween(myGiftsButtonBlinkingTween);
                        myGiftsButtonBlinkingTween = null;
                    }
                }
                if (myGiftsButton != null)
                {
                    myGiftsButton.setEnabled(isGiftsAvailable());
                }
                if (myPlayButton != null)
                {
                    if (myPlayButtonBlinkingTween == null)
                    {
                        var myMeshAnimator = myPlayButton.myMeshAnimator;
                        myPlayButtonBlinkingTween = EffectFactory.GlowEffect(myMeshAnimator, false);
                    }
                    myPlayButtonBlinkingTween.Reset();
                    TweenManager.Add(myPlayButtonBlinkingTween);
                    myPlayButton.addDestroyHandler(() =>
                    {
                        LogicHelper.destroyTween(myPlayButtonBlinkingTween);
                    });
                }
            }
			
	        // Refreshed on both activation and deactivation.
	        EgyptLogicHelper.setTotalCoinsText(mySciencePointsText);
        }
		
		/// <summary>
		/// True when the latest setBackPosition call changed the stored hundredths; updateMapScroll
		/// clears it when no scroll step applies.
		/// </summary>
		private bool isMapWasMoved = false;
        private bool isMapScrollLocked = false;
        private static MapInfoPopup myMapInfoPopup = null;
        /// <summary>
        /// Обновление координат скроллинга
        /// </summary>
        private void updateMapScroll()
        {
            // No scrolling while another window takes the events or while a bonus button is
            // hovered.
            if (!GameContext.Windows.isWindowAccessibleForEvents(this) || isMapScrollLocked)
            {
                return;
            }
            // Mouse position in world units, with the screen centre at 0 for a camera centred on
            // the origin.
            Vector3 mousePosition = GameContext.MainCamera().ScreenToWorldPoint(Input.mousePosition);

            float xMouse = mousePosition.x;
            float yMouse = mousePosition.y;
            float xBack = myBackMap.transform.position.x;
            float yBack = myBackMap.transform.position.y;
            float coefficient = Time.deltaTime * SCROLL_MAX_SPEED;
            // Edge scrolling: past the still zone, the map moves against the mouse. Example: x =
            // 6.4 and a 0.02 s frame give (6.4 - 5.4) * 0.02 = 0.02 units to the left.
            if (xMouse > SCROLL_STILL_ZONE_X)
            {
                float difference = (xMouse - SCROLL_STILL_ZONE_X) * coefficient;
                xBack -= difference;
            }
            else if (xMouse < -SCROLL_STILL_ZONE_X)
            {
                float difference = (-xMouse - SCROLL_STILL_ZONE_X) * coefficient;
                xBack += difference;
            }
			
            if (yMouse > SCROLL_STILL_ZONE_Y)
            {
                float difference = (yMouse - SCROLL_STILL_ZONE_Y) * coefficient;
                yBack -= difference;
            }
            else if (yMouse < -SCROLL_STILL_ZONE_Y)
            {
                float difference = (-yMouse - SCROLL_STILL_ZONE_Y) * coefficient;
                yBack += difference;
            }
			
            // Compares against the values stored by setBackPosition and calls it when they differ;
            // otherwise the moved flag is cleared.
            if (xBack != myLastBackPositionX || yBack != myLastBackPositionY)
            {
                setBackPosition(xBack, yBack);
            }
            else
            {
                isMapWasMoved = false;
            }
        }
        
        /// <summary>
        /// Last applied map position, stored as whole hundredths of a world unit (1.237 is kept as
        /// 123).
        /// </summary>
        private float myLastBackPositionX = 0f;
        private float myLastBackPositionY = 0f;
        /// <summary>
        /// Инициализация фона
        /// </summary>
        private void initBack()
        {
            // Half the map minus the visible half-width, floored at 0 and capped at half the map.
            // Example: 18.4 - 8.9 gives 9.5; a camera wider than the map gives 0, so no scrolling
            // is possible.
            myAvailableBackOffsetX = Mathf.Clamp(BACK_MAP_SIZE_X / 2f - CameraUtils.getMaxX(), 0f, BACK_MAP_SIZE_X / 2f);
            myAvailableBackOffsetY = Mathf.Clamp(BACK_MAP_SIZE_Y / 2f - CameraUtils.getMaxY(), 0f, BACK_MAP_SIZE_Y / 2f);
				
            int levelToPlay = LogicHelper.getLevelToPlay();
            NIButtonMesh levelButton = getChildByName<NIButtonMesh>(("PlayLevelButton" + levelToPlay));
            if (levelButton != null)
            {
                // Negating the button's local position brings that button to the screen centre;
                // setBackPosition then clamps this to the allowed offsets.
                setBackPosition(-levelButton.transform.localPosition.x, -levelButton.transform.localPosition.y);
            }
            else
            {
                setBackPosition(0,0);
            }
        }
		
		/// <summary>
		/// Установка позиции фона
		/// </summary>
		private void setBackPosition(float newX, float newY)
		{
			// Keeps the map edges from entering the view, whatever the caller passes.
			newX = Mathf.Clamp(newX, -myAvailableBackOffsetX, myAvailableBackOffsetX);
			newY = Mathf.Clamp(newY, -myAvailableBackOffsetY, myAvailableBackOffsetY);
			
			myBackMap.transform.position = PositionUtils.WithY(PositionUtils.WithX(myBackMap.transform.position, newX), newY);
			
			// Movement is judged on truncated hundredths, so steps smaller than 0.01 units may not
			// count as a move.
			isMapWasMoved = ((int) (newX * 100) != myLastBackPositionX || (int) (newY * 100) != myLastBackPositionY);
			myLastBackPositionX = (int) (newX * 100);
			myLastBackPositionY = (int) (newY * 100);
		}
        /// <summary>
        /// Установка позиции кнопки play
        /// </summary>
        private void setPlayButtonPosition()
        {
            EgyptUIHelper.setRightBottomButtonPosition(myPlayButton);
        }
        
        /// <summary>
        /// Установка позиции кнопки назад
        /// </summary>
        protected override void setBackButtonPosition()
        {
            EgyptUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
        
    }

}
