/*
 * Collection window for twenty gifts: each slot starts with a shared placeholder icon and takes
 * its own mesh once the gift is shown. On creation it finds the named slots, records their layout
 * positions and wires hover popups. It also replays found-but-unshown gifts through their game
 * variables, reveals gifts already shown and fills the counter. A special resource icon click hops
 * an effect copy into the matching slot, then reveals, records and counts the gift. Layout pieces
 * are repositioned on creation and on each resolution change, using a 16:9 aspect threshold.
 */
using Alignments;
using App.Jobs;
using Effects;
using egypt.logic;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using ScreenEvents;
using UnityEngine;

namespace egypt.ui
{
	public class GiftsWindowFabric : BaseObjectFabric<GiftsWindow>
	{
		public GiftsWindowFabric() : base(false, true)
		{
		}
	}
	
	public class GiftsWindow : UIWindowBase
	{
		/// <summary>
		/// Sizes every per-gift array, and the alternative background table is indexed by the same
		/// gift number, so it must list exactly this many positions.
		/// </summary>
		public const int giftsAmount = 20;

		private readonly MeshAnimatorObject[] myGifts = new MeshAnimatorObject[giftsAmount];
		private readonly Vector3[] myGiftIconOriginalPositions = new Vector3[giftsAmount];
		private MeshAnimatorObject[] myGiftBackgrounds = new MeshAnimatorObject[giftsAmount];
		private Vector3[] myGiftBackgroundOriginalPositions = new Vector3[giftsAmount];
		private Vector3[] myGiftBackgroundAlternativePositions = new Vector3[]
		{
			new Vector3(-5, 2.18f, -1.22f), new Vector3(1.04f, 3.11f, -1.22f), new Vector3(2.93f, .14f, -1.22f), new Vector3(-2.93f, 2.18f, -1.22f), new Vector3(2.93f, 2.18f, -1.22f),
			new Vector3(5, 2.18f, -1.22f), new Vector3(-5, .14f, -1.22f), new Vector3(-2.93f, .14f, -1.22f),  new Vector3(-1.04f, 1.07f, -1.22f), new Vector3(1.04f, 1.07f, -1.22f),
			new Vector3(-1.04f, 3.11f, -1.22f), new Vector3(5, .14f, -1.22f), new Vector3(-5, -1.9f, -1.22f), new Vector3(1.04f, -3.01f, -1.22f), new Vector3(-1.04f, -0.97f, -1.22f),
			new Vector3(1.04f, -0.97f, -1.22f), new Vector3(2.93f, -1.9f, -1.22f), new Vector3(-1.04f, -3.01f, -1.22f), new Vector3(5, -1.9f, -1.22f), new Vector3(-2.93f, -1.9f, -1.22f)
		};

		private Multiline myTextBarMultiline;
		private TextObjectTMP myInfoText;
		
		private TextObjectTMP myGiftsCounterText;
		
		private LevelCraftPanel myLevelCraftPanel;

		private static readonly Str str_giftsofpharaohico = Str.create("giftsofpharaohico");
		
		/// <summary>
		/// Static, so one popup is shared by every instance of this window and outlives it; only
		/// the first window creates it, later ones just hide it.
		/// </summary>
		protected static MapInfoPopup myGiftsInfoPopup;
		
		private int myShownGiftsCount;

		//---------------------------------------------------------------
		//   Constructor
		//---------------------------------------------------------------

		public GiftsWindow() : base()
		{
		}

		//---------------------------------------------------------------
		//   On Created
		//---------------------------------------------------------------

		protected override void onCreated()
		{
			base.onCreated();
			
			myGiftsCounterText = getChildByName<TextObjectTMP>("giftsCounterText");

			setGiftsCounterPosition();
			
			// Панель уровня
			
			myLevelCraftPanel = GameContext.Windows.createAsControl<LevelCraftPanel>("GiftsWindow_LevelCraftPanel");
			myLevelCraftPanel.loadFromFile(EgyptStrings.str_LevelCraftPanelPath);
			addChild(myLevelCraftPanel, new Vector3(0f, 0f, -1.1f));
			
			setLevelCraftPanelPosition();

			myLevelCraftPanel.isHoverableIcons = true;
			myLevelCraftPanel.isUseGameplayTime = false;

			myLevelCraftPanel.initialize();
			
			// Подарки
			
			for (int i = 0; i < giftsAmount; i++)
			{
				// The layout must contain children named gift0 to gift19 and giftBack0 to
				// giftBack19, since they are used without null checks.
				MeshAnimatorObject giftIcon = getChildByName<MeshAnimatorObject>("gift" + i);
				giftIcon.setMesh(str_giftsofpharaohico);
				giftIcon.applyConfig();

				myGifts[i] = giftIcon;
				myGiftIconOriginalPositions[i] = giftIcon.transform.localPosition;
				giftIcon.TransformDataComponent.setEulerRotation(new Vector3(0f, 0f, myGiftIconOriginalPositions[i].z));

				giftIcon.TransformDataComponent.applyTransform();

				int index = i;
				giftIcon.addOnHoverEnterDelegate(() =>
				{
					// пересоздаем попап, чтобы был поверх всех иконок подарков
					myGiftsInfoPopup.hidePopup(true);

					// Opened means the slot already shows its own mesh, so only revealed gifts
					// show their title and description; index 3 uses the keys pharaon_gift_title3
					// and pharaon_gift_desc3.
					if (isGiftOpened(index))
					{
						myGiftsInfoPopup.setTexts("%pharaon_gift_title" + index + "%", "%pharaon_gift_desc" + index + "%");
					}
					else
					{
						myGiftsInfoPopup.setTexts("%pharaon_gift_not_found%");
					}

					Vector3 pos = giftIcon._sys_transform.position;
					myGiftsInfoPopup.showPopup(new Vector3(pos.x, pos.y + 1f, 1f));
				});
				
				giftIcon.addOnHoverLeaveDelegate(() => myGiftsInfoPopup.hidePopup(false));

				MeshAnimatorObject giftBackground = getChildByName<MeshAnimatorObject>("giftBack" + i);

				myGiftBackgrounds[i] = giftBackground;
				myGiftBackgroundOriginalPositions[i] = giftBackground.transform.localPosition;

				if (EgyptLogicHelper.isGiftFound(i.ToString()) && !EgyptLogicHelper.isGiftShown(i))
				{
					// Writing 0 before 1 makes the variable change to 1 even if it already held 1,
					// for gifts found but never shown.
					GameContext.GameLogic.setVariableValue(Str.create("pharaongift" + i), 0);
					GameContext.GameLogic.setVariableValue(Str.create("pharaongift" + i), 1);
				}
			}
			
			if (myGiftsInfoPopup == null)
			{
				// The hover delegates above read this field only when they fire, so creating it
				// after the loop still gives them the popup.
				myGiftsInfoPopup = createObject<MapInfoPopup>();
				myGiftsInfoPopup.initialize(AppConfig.MapInfoPopupShowTimeout, AppConfig.MapInfoPopupHideTimeout, 0.25f);
				GameContext.AddRootChild(myGiftsInfoPopup);
			}
			myGiftsInfoPopup.hidePopup(true);
			
			// Hides the shared popup when this window is destroyed, because the popup itself stays
			// alive.
			addDestroyHandler(() => myGiftsInfoPopup.hidePopup(true));
			
			myTextBarMultiline = getChildByName<Multiline>("TextBarMultiline");
			myInfoText = getChildByName<TextObjectTMP>("InfoText");
			
			setLogoPosition();
			EgyptUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText, 0f);
			setBackButtonPosition();
			
			for(int i = 0; i < giftsAmount; i++)
			{
				if (EgyptLogicHelper.isGiftShown(i))
				{
					showGift(i);
					myShownGiftsCount++;
				}
			}
			
			updateGiftsCounterText();
			
			listenEvents<SpecialResourceIconClickEvent>(evt =>
			{
				// Эффект
				MeshAnimator ma = AnimatorRegistry.createFromResource<MeshAnimator>(evt.icon.getResName());
				ma.setSequence(SystemStrings.str_idle0, false);
				ma.setFrame(0);
				evt.icon.addChild(ma, new Vector3(0f, 0f, -1f));
				ma._sys_setParent(this);
				// Expects the variable name to be an 11-character prefix followed by the gift
				// index, like the pharaongift names set above: pharaongift7 yields 7.
				int index = NIMathUtils.ParseToInt(evt.varName.String.Substring(11));
				Tween tween = EffectFactory.HopPositionEffect(ma.transform, myGifts[index].transform.position, false, 1.5f);
				// The gift is revealed, stored as shown and counted only when the hop finishes,
				// and the effect object is destroyed at that point.
				tween.SetOnComplete(() =>
				{
					showGift(index);
					EgyptLogicHelper.setGiftShown(index);
					myShownGiftsCount++;
					updateGiftsCounterText();
					ma.destroy();
				});

				TweenManager.Add(tween);
				// Removes a still-running hop if the window is destroyed.
				addDestroyHandler(() =>
				{
					TweenManager.Remove(tween);
				});

				// Clears the variable at once, while the reveal waits for the tween.
				GameContext.GameLogic.setVariableValue(evt.varName, 0);

				GameContext.SceneRouter.playSound("gift_box", false, 8, false);
			});

			addDestroyHandler(onCloseWindow);

			updateGiftPositions();
		}

		private void onCloseWindow()
		{
			// Saves game stats when the window is destroyed, after any reveals made in it.
			GameContext.Stats.Save(false);
		}
		
		private void updateGiftPositions()
		{
			// At 16:9 or wider the backgrounds keep the positions from the layout; narrower
			// screens use the alternative table.
			bool isLargeAspect = CameraUtils.getAspect() >= CameraUtils.ASPECT_16_BY_9;
			
			for(int i = 0; i < giftsAmount; i++)
			{
				myGiftBackgrounds[i].transform.localPosition = isLargeAspect ? myGiftBackgroundOriginalPositions[i] : myGiftBackgroundAlternativePositions[i];
			}
		}
		
		private void updateGiftsCounterText()
		{
			if (myGiftsCounterText != null)
			{
				// Shown count over total, for example 5 / 20.
				myGiftsCounterText.setTextAsIs(myShownGiftsCount + " / " + giftsAmount);
			}
		}
		
		private void setGiftsCounterPosition()
		{
			if (myGiftsCounterText != null)
			{
				Vector3 pos = myGiftsCounterText.transform.localPosition;
				bool isLargeAspect = CameraUtils.getAspect() >= CameraUtils.ASPECT_16_BY_9;
				// Measured from the screen's right edge: 2.36 units in on 16:9 or wider, 1.2 units
				// in on narrower screens; y and z are kept.
				myGiftsCounterText.transform.localPosition = new Vector3(isLargeAspect ? CameraUtils.getMaxX() - 2.36f : CameraUtils.getMaxX() - 1.2f, pos.y, pos.z);
			}
		}

		private void setLevelCraftPanelPosition()
		{
			if (myLevelCraftPanel != null)
			{
				bool isLargeAspect = CameraUtils.getAspect() >= CameraUtils.ASPECT_16_BY_9;
				Vector3 pos = myLevelCraftPanel.gameObject.transform.localPosition;
				// x is the screen's right edge, or 0.23 beyond it on narrower screens; y is reset
				// to 0.
				myLevelCraftPanel.gameObject.transform.localPosition = new Vector3(isLargeAspect ? CameraUtils.getMaxX() : CameraUtils.getMaxX() + 0.23f, 0f, pos.z);
			}
		}
		
		/// <summary>
		/// Swaps the placeholder for the gift's own mesh, which is what isGiftOpened checks. It
		/// then sets the scale to 0.25 and adds a scale tween, which is removed if the window is
		/// destroyed first.
		/// </summary>
		private void showGift(int index)
		{
			MeshAnimatorObject gift = myGifts[index];
			gift.setMesh(Str.create("giftsofpharaoh" + index));
			gift.applyConfig();
			gift.TransformDataComponent.setEulerRotation(myGiftIconOriginalPositions[index]);
			gift.TransformDataComponent.setScale(0.25f, 0.25f);
			gift.TransformDataComponent.applyTransform();

			gift.TransformDataComponent.isDirty = true;

			Tween tween = EffectFactory.EntityScaleEffect(gift.getEntity(), 1f, 4f, false, .5f);
			TweenManager.Add(tween);
			addDestroyHandler(() =>
			{
				TweenManager.Remove(tween);
			});
		}

		private bool isGiftOpened(int index)
		{
			MeshAnimatorObject gift = myGifts[index];
			// Compared against the placeholder resource name, so any other mesh counts as opened.
			return gift.getResName() != str_giftsofpharaohico;
		}

		/// <summary>
		/// Reruns the layout steps from onCreated so all screen-dependent pieces follow the new
		/// aspect.
		/// </summary>
		protected override void onChangeScreenSize(ResolutionChangedEvent evt)
		{
			base.onChangeScreenSize(evt);

			EgyptUIHelper.setBottomPanelPositionAndSize(myTextBarMultiline, myInfoText, -1f);
			setBackButtonPosition();
			setLevelCraftPanelPosition();
			setGiftsCounterPosition();
			updateGiftPositions();
		}

		protected override void setBackButtonPosition()
		{
			EgyptUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
		}

		protected override void setLogoPosition()
		{
			EgyptUIHelper.setSmallLogoPosition(myLogo);
		}
	}
}
