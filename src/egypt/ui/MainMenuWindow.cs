/*
 * Main menu window that wires its buttons, shows the player's name and drives two tooltip popups.
 * On creation it disables every child button unless user data is already loaded. An IntValueEvent
 * handler then fills in the name, re-enables the buttons and briefly shows a greeting tooltip.
 * Each gameplay-mode button shows a description tooltip on hover; a click sets the mode and
 * disables all mode buttons. The two tooltips are static, so one pair is created on first use and
 * reused by later windows, and the destroy handler hides them and cancels the pending greeting
 * hide.
 */
using System.Collections.Generic;
using ni.events;
using ni.utils.str;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.gameresources.events;
using ni.ui;
using ni.camera;
using UnityEngine;
using ni.game.logic;
using ni.core;
using ni.utils.math;
using ScreenEvents;
using App.Jobs;
using Alignments;

namespace egypt.ui
{
	public class MainMenuWindow : UIWindowBase
	{
		public static readonly Str str_NewbieModeButtonName = Str.create("NewbieModeButton");
		public static readonly Str str_ExpertModeButtonName = Str.create("ExpertModeButton");
		public static readonly Str str_RelaxModeButtonName = Str.create("RelaxModeButton");
		public static readonly Str str_helloPlayerKey = Str.create("%hello_player%");
		
		/// <summary>
		/// Delay handed to PrimaryTicker.Add before the greeting tooltip is hidden again.
		/// </summary>
		private const int HELLO_TOOLTIP_HIDE_TIME = 5000;
		/// <summary>
		/// Gap kept between the right edge of the camera view and the user name's x position.
		/// </summary>
		private const float RIGHT_OFFSET = 2.84f;
		
		/// <summary>
		/// Parallel to myPlayModeButtonList: initPlayModeButton appends to both together, so index
		/// i pairs a button with its own hover-enter delegate.
		/// </summary>
		private readonly List<Callback> myHoverEnterDelegateList = new List<Callback>();
		private readonly List<NIButtonMesh> myPlayModeButtonList = new List<NIButtonMesh>();
		
		private NIButtonMesh myExitButton;
		private NIButtonMesh myDebugMapButton;
		private TextObjectTMP myUserName;
		
		/// <summary>
		/// Static, so the popups outlive this window and are shared by every instance; onCreated
		/// builds each one only while it is still null.
		/// </summary>
		private static LobbyInfoPopup myGameplayModesTooltip;
		private static LobbyInfoPopup myHelloPlayerTooltip;
		
		private Job myHelloPlayerTooltipHideJob = null;

		protected override void onCreated()
		{
			base.onCreated();
			
			if (!GameContext.Stats.IsUserDataLoaded())
			{
				setAllButtonsEnabled(false);
			}
			
			GameContext.Events.fireEvent(new ActionEvent("mainMenuWindowCreated"));
			
			// The handler reloads the name and re-enables the buttons disabled above. It hides the
			// greeting before changing its text, and cancels any earlier hide job, so only the
			// newest schedule hides the popup.
			listenEvents(new EventCallback<IntValueEvent>((IntValueEvent evt)=>
			{
				string userNameStr = GameContext.Stats.getUserProfileName();
				setUserName(userNameStr);
				myUserName.setActive(true);
				setAllButtonsEnabled(true);
				
				myHelloPlayerTooltip.hidePopup(true);
				myHelloPlayerTooltip.setTexts(string.Format(GameContext.Platform.Localize(str_helloPlayerKey), userNameStr));
				myHelloPlayerTooltip.showPopup(new Vector3(0.17f, 2.11f, 898.16f));
				GameContext.PrimaryTicker.Cancel(myHelloPlayerTooltipHideJob);
				myHelloPlayerTooltipHideJob = GameContext.PrimaryTicker.Add(HELLO_TOOLTIP_HIDE_TIME, ()=>
				{
					myHelloPlayerTooltip.hidePopup(true);
				}, "HelloPlayerTooltipHideJob");
				
				LogicHelper.setTutorialsPermissions();
			}));

			myExitButton = getChildByName<NIButtonMesh>("ExitButton");
			if (myExitButton != null)
			{
				myExitButton.addListener((NIButtonBaseMesh btn) =>
				{
					ConfirmationWindowMesh confirmationWindow = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetConfirmationWindowPath(), WindowType.System);
                    confirmationWindow.setFirstText("%EXIT_GAME?%");
                    confirmationWindow.setActionButtonText("%YES_BTN%");
                    confirmationWindow.setCancelButtonText("%NO_BTN%");
                    confirmationWindow.setActionDelegate(()=>
                    {
                    	BaseBootManager.quit();
					});
				});
			}

			myDebugMapButton = getChildByName<NIButtonMesh>("DebugMapButton");
			// Outside debug mode the debug map button is hidden; in debug mode it is left as it
			// is.
			if (!AppConfig2.IsDebugMode() && myDebugMapButton != null)
			{
				myDebugMapButton.setActive(false);
			}
			

			myUserName = getChildByName<TextObjectTMP>("UserName");
			setUserNamePosition();
			
			// An empty name, which includes the not-yet-loaded case, hides the name label instead
			// of showing blank text.
			string userNameStr = GameContext.Stats.IsUserDataLoaded() ? GameContext.Stats.getUserProfileName() : string.Empty;
			if (!string.IsNullOrEmpty(userNameStr))
			{
                setUserName(userNameStr);
			}
			else
			{
				myUserName.setActive(false);
			}
			
			if (GameContext.Stats.IsUserDataLoaded())
			{
				LogicHelper.setTutorialsPermissions();
			}

			initPlayModeButton(str_NewbieModeButtonName, "%newbie_mode_desc%", EgyptStrings.str_newbie);
			initPlayModeButton(str_ExpertModeButtonName, "%expert_mode_desc%", EgyptStrings.str_expert);
			initPlayModeButton(str_RelaxModeButtonName, "%relax_mode_desc%", EgyptStrings.str_relax);

			if (myGameplayModesTooltip == null)
			{
				myGameplayModesTooltip = createObject<LobbyInfoPopup>(null, true);
				myGameplayModesTooltip.initialize(AppConfig.MapInfoPopupShowTimeout, AppConfig.MapInfoPopupHideTimeout, 0.25f);
				GameContext.AddRootChild(myGameplayModesTooltip);
			}
			myGameplayModesTooltip.hidePopup(true);

			if (myHelloPlayerTooltip == null)
			{
				myHelloPlayerTooltip = createObject<LobbyInfoPopup>(null, true);
				myHelloPlayerTooltip.initialize(AppConfig.MapInfoPopupShowTimeout, AppConfig.MapInfoPopupHideTimeout, 0.25f);
				GameContext.AddRootChild(myHelloPlayerTooltip);
			}
			myHelloPlayerTooltip.hidePopup(true);
			
			// The tooltips are added to the GameContext root rather than to this window, so they
			// are hidden here. The pending hide job is cancelled so it cannot run after the window
			// is gone.
			addDestroyHandler(()=>
			{
				myGameplayModesTooltip.hidePopup(true);
				GameContext.PrimaryTicker.Cancel(myHelloPlayerTooltipHideJob);
				myHelloPlayerTooltip.hidePopup(true);
			});
		}

		private void setAllButtonsEnabled(bool isEnabled)
		{
			forEachChildren<NIButtonMesh>((BaseObject child)=>
			{
				NIButtonMesh button = (NIButtonMesh)child;
				button.setEnabled(isEnabled);
				return true;
			}, true);
		}

		/// <summary>
		/// A button that is not found is skipped entirely, so neither list gains an entry and the
		/// two lists stay aligned.
		/// </summary>
		private void initPlayModeButton(Str buttonName, string buttonText, Str gameplayMode)
		{
			NIButtonMesh button = getChildByName<NIButtonMesh>(buttonName.String);
			if (button != null)
			{
				button.addListener((NIButtonBaseMesh btn) =>
				{
					GameContext.SetGameplayMode(gameplayMode);
					lockAllPlayModeButtons();
				});

				// The delegate is kept in a variable so lockAllPlayModeButtons can later remove
				// this exact instance; the tooltip is placed at the button's z depth.
				Callback hoverEnterDelegate = () =>
				{
					myGameplayModesTooltip.hidePopup(true);
					myGameplayModesTooltip.setTexts(buttonText);
					myGameplayModesTooltip.showPopup(new Vector3(6.23f, 1.16f, button._sys_transform.position.z));
				};
				button.addOnHoverEnterDelegate(hoverEnterDelegate);
				myHoverEnterDelegateList.Add(hoverEnterDelegate);
				
				button.addOnHoverLeaveDelegate(()=>
				{
					myGameplayModesTooltip.hidePopup();
				});

				myPlayModeButtonList.Add(button);
			}
		}

		/// <summary>
		/// After a mode is chosen, every mode button stops opening its tooltip on hover and is
		/// disabled. Hover-leave delegates are not removed, so a visible tooltip can still hide.
		/// </summary>
		private void lockAllPlayModeButtons()
		{
			for (int i = 0; i < myPlayModeButtonList.Count; i++)
			{
				myPlayModeButtonList[i].removeOnHoverEnterDelegate(myHoverEnterDelegateList[i]);
				myPlayModeButtonList[i].setEnabled(false);
			}
		}

		public void setUserName(string name)
		{
			myUserName.setTextAsIs(name);
		}

		/// <summary>
		/// Places the name RIGHT_OFFSET to the left of the view's maximum x, passed through
		/// roundXdigits with 2. For a getMaxX of 10.0, x becomes 7.16, while y and z are kept.
		/// </summary>
		public void setUserNamePosition()
		{
			if (myUserName != null)
			{
				Vector3 pos = myUserName.transform.localPosition;
				myUserName.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMaxX() - RIGHT_OFFSET, 2), pos.y, pos.z);
			}
		}
		
		/// <summary>
		/// Runs again after a resolution change because the view's maximum x changes with the
		/// screen size.
		/// </summary>
		protected override void onChangeScreenSize(ResolutionChangedEvent evt)
		{
			base.onChangeScreenSize(evt);
			setUserNamePosition();
		}

		protected override void setLogoPosition()
		{
			EgyptUIHelper.setLogoPosition(getLogo());
		}
	}
}
