/*
 * Boots and drives the Egypt game on top of BaseBootManager. At startup it registers feature,
 * action, window and script factories, gameplay modes, frame-rate settings and the AI, then builds
 * long-lived objects: the level UI window, the fireworks rocket, the screen borders, and the
 * pause, win and achievement windows. Most behaviour is wired as listeners on GameContext.Events.
 * Menu navigation arrives as ActionEvent strings, and level completion arrives as a
 * TriggerCompletedEvent, handled by an immediate PrimaryTicker job that records stars, times and
 * science points per gameplay mode and by a delayed SecondaryTicker job that shows the win popup.
 * Level load applies science bonuses and removes gift caskets, and the ClickBlocker pause set
 * there is lifted by the first in-level click that Update sees.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ni.algo.graph;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.core;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.text;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.craft;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.game.tutorial;
using ni.manuscript;
using ni.manuscript.expressions.functions;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.material;
using ni.utils.math;
using ni.utils.mesh;
using ni.utils.str;
using UnityEngine;
using Alignments;
using App.Cheats;
using App.DebugTools;
using App.Editor.Events;
using App.Jobs;
using Effects;
using ScreenEvents;
using Serialization.Values;
using egypt.ai;
using egypt.logic;
using egypt.logic.actions;
using egypt.logic.features;
using egypt.manuscript;
using egypt.ui;

namespace egypt
{
	public class EgyptBootManager : BaseBootManager
	{
		/// <summary>
		/// Resource paths of the windows this manager opens or registers fabrics for. The same Str
		/// instances are compared against UIWindowLoadedEvent.windowPath and passed to
		/// loadLevelOrWindow.
		/// </summary>
		private static readonly Str str_DataWindows_PauseGameBox = Str.create("Data/Windows/PauseGameBox");
		private static readonly Str str_DataWindows_PauseGameBoxStandard = Str.create("Data/Windows/PauseGameBoxStandard");
		private static readonly Str str_DataWindows_options = Str.create("Data/Windows/options");
		private static readonly Str str_DataWindows_achieves = Str.create("Data/Windows/achieves");
		private static readonly Str str_DataWindows_ScienceBox = Str.create("Data/Windows/ScienceBox");
		private static readonly Str str_DataWindows_AchieveFound = Str.create("Data/Windows/AchieveFound");
		private static readonly Str str_DataWindows_LevelWinPopup = Str.create("Data/Windows/LevelWinPopup");
		private static readonly Str str_DataWindows_authors = Str.create("Data/Windows/authors");
		private static readonly Str str_DataWindows_changePlayerWindow = Str.create("Data/Windows/changePlayerWindow");
		private static readonly Str str_DataWindows_mainMenuStandard = Str.create("Data/Windows/mainMenuStandard");
		private static readonly Str str_DataWindows_map = Str.create("Data/Windows/map");
		private static readonly Str str_DataWindows_debugMap = Str.create("Data/Windows/debugMap");
		private static readonly Str str_DataWindows_infoWindow = Str.create("Data/Windows/infoWindow");
		private static readonly Str str_DataWindows_gifts = Str.create("Data/Windows/gifts");
		private static readonly Str str_DataWindows_MessageGodBox = Str.create("Data/Windows/MessageGodBox");
		/// <summary>
		/// Static, so a single level UI window is shared by every boot manager instance; it is
		/// created hidden in initGameLogic and parented under this manager's transform.
		/// </summary>
		public static egypt.ui.LevelMainUIWindow myLevelMainUIWindow;
		/// <summary>
		/// Static parent of the four screen-border objects built in createOuterBorders; toggling
		/// its active state shows or hides all of them at once.
		/// </summary>
		private static BaseObject myScreenBordersHolder;
		/// <summary>
		/// Win popup created hidden in initGameLogic; the delayed level-completed job calls
		/// initialize and show on it.
		/// </summary>
		public egypt.ui.LevelWinPopup myLevelWinPopup;
		/// <summary>
		/// Pause window; its layout depends on whether the collectors edition is configured, and
		/// PAUSE_GAME only shows it when it exists and is inactive.
		/// </summary>
		private egypt.ui.UIWindowPauseObject myPauseWindow;
		/// <summary>
		/// Achievement tooltip window; while it is active, PAUSE_GAME is ignored.
		/// </summary>
		private egypt.ui.AchieveFoundWindow myAchieveFoundTooltip;

		private MeshAnimator myScreenBorderObjectLeft;
		private MeshAnimator myScreenBorderObjectRight;
		/// <summary>
		/// Width of the left border animator at scale 1, measured once in createOuterBorders;
		/// updateOuterBordersSizeAndPosition divides the screen gap by it to get the stretch
		/// factor.
		/// </summary>
		private float myScreenBorderObjectOriginalWidth;

		/// <summary>
		/// Set to true when gameplay starts after the foreword, and cleared by the first qualifying
		/// click in processShortcuts, which schedules the ClickBlocker to unpause.
		/// </summary>
		public bool myWaitForFirstClick = true;
		/// <summary>
		/// Darken listener registered lazily on the first level completion. Later completions call
		/// listen on it again and the delayed completion job calls unlisten, so only one listener
		/// object ever exists.
		/// </summary>
		private IListenerHolder myDarkenEventListener;

		public static readonly Str str_stationActorFeature = Str.create("stationActorFeature");
		public static readonly Str str_unStationActorFeature = Str.create("unStationActorFeature");
		private static readonly Str str_easterEgg = Str.create("easterEgg");

		/// <summary>
		/// Static fireworks rocket and its particle system, created once in initGameLogic and
		/// reused by startFireworks and stopAndHideFireworks; both methods need initGameLogic to
		/// have run first.
		/// </summary>
		private static PrefabObject myRocket;
		private static ParticleSystem myRocketParticleSystem;
		private TextObjectTMP myLoadingText;
		/// <summary>
		/// Handle of the running loading-text coroutine, kept so hidePreloader can stop it before
		/// it shows the text.
		/// </summary>
		private Coroutine myLoadingTextCoroutine;

		protected override void onProcessDataModel(DataModel model)
		{

		}

		/// <summary>
		/// Supplies the Egypt-specific data model to the base boot manager.
		/// </summary>
		protected override DataModel createDataModel()
		{
			return new EgyptGameDataModel();
		}

		/// <summary>
		/// Does nothing when the level UI window has not been created yet; toggleShowLevelBorder
		/// below uses the same guard.
		/// </summary>
		public override void toggleShowUI()
		{
			if (myLevelMainUIWindow != null)
			{
				myLevelMainUIWindow.toggleShowUI();
			}
		}

		public override void toggleShowLevelBorder()
		{
			if (myLevelMainUIWindow != null)
			{
				myLevelMainUIWindow.toggleShowBorder();
			}
		}

		public override void showUI(bool isShow)
		{
			// The UI is never shown while an editor is running, whatever isShow is.
			myLevelMainUIWindow.showUI(!GameContext.IsEditorRunning() && isShow);
		}

#pragma warning disable 162

		/// <summary>
		/// Runs at the start of boot, before onStartEndProcess. Factories and actions are
		/// registered here so that later data loading can resolve these names.
		/// </summary>
		protected override void onStartBeginProcess()
		{
			// Each feature name maps to a delegate that builds a fresh feature instance on every
			// request.
			FeatureFabric.registerFeatureFabric(SystemStrings.str_workCompleted, delegate ()
			{
				return new WorkCompletedFeature();
			});

			FeatureFabric.registerFeatureFabric(EgyptStrings.str_stationedProduction, delegate ()
			{
				return new StationedProductionFeature();
			});

			FeatureFabric.registerFeatureFabric(str_unStationActorFeature, delegate ()
			{
				return new UnStationActorFeature();
			});

			FeatureFabric.registerFeatureFabric(str_stationActorFeature, delegate ()
			{
				return new StationActorFeature();
			});

			// Global click hook for every feature except the booster-upgrade production. When its
			// conditions fail and at least one hero entity exists, the path a worker would take to
			// the entity is shown as impassable and a CantDoActionsEvent is fired. Disabled click
			// actions then force false. In every other case the incoming condition result is
			// returned unchanged.
			FeatureBase.myClickConditionHook = delegate (EntityBase entity, FeatureBase feature, bool allConditionsCheckState)
			{
				if (feature.getName() != EgyptStrings.str_boosterUpgradeProduction)
				{
					if (allConditionsCheckState == false)
					{
						List<Entity> heroes = GameContext.ObjectDescriptors.getEntitiesWithRole(EgyptStrings.str_herobase);
						if (heroes != null && heroes.Count > 0)
						{
							WorkerBaseFeature worker;
							List<Node<SpotNode>> path = WorkerBaseFeature.findPathTo(entity, out worker, SystemStrings.str_worker);
							WorkerBaseFeature.showImpassablePath(path, worker);
							GameContext.Events.fireEvent(new CantDoActionsEvent(null));
						}
					}

					if (EntityUtils.isClickActionsDisabled(entity))
					{
						return false;
					}
				}

				return allConditionsCheckState;
			};

			// Each action is registered as a single shared instance under its script name;
			// delayProgressbar is registered with 0 as its constructor argument.
			ActionFabric.registerAction(Str.create("setSelectorByName"), new SetSelectorByObjName());
			ActionFabric.registerAction(Str.create("fireResourceAddedEvent"), new FireResourceAddedEvent());
			ActionFabric.registerAction(Str.create("stationActor"), new StationActorAction());
			ActionFabric.registerAction(Str.create("createBaseOfWorker"), new CreateBaseOfWorker());
			ActionFabric.registerAction(Str.create("insertBrain"), new InsertBrain());
			ActionFabric.registerAction(Str.create("unstationActor"), new UnStationActorAction());
			ActionFabric.registerAction(Str.create("delayProgressbar"), new DelayProgressbarAction(0));
			ActionFabric.registerAction(Str.create("harvestEffect"), new HarvestEffectAction());
			ActionFabric.registerAction(Str.create("createIconsCarousel"), new CreateIconsCarouselAction());
			ActionFabric.registerAction(Str.create("openGift"), new OpenGiftAction());
			ActionFabric.registerAction(Str.create("createMovingCloud"), new CreateMovingCloudAction());

			// With vSync off (count 0), the configured target frame rate applies. Otherwise
			// targetFrameRate is set to -1, so Unity paces frames by vSync.
			QualitySettings.vSyncCount = AppConfig2.GetVSyncCount();
			if (AppConfig2.GetVSyncCount() == 0)
			{
				Application.targetFrameRate = AppConfig2.GetTargetFrameRate();
			}
			else
			{
				Application.targetFrameRate = -1;
			}

			EgyptAI.initAI();
		}

#pragma warning restore 162

		protected override Type getLevelType()
		{
			return typeof(EgyptLevel);
		}

		/// <summary>
		/// Runs at the end of boot. initGameLogic must come before started and before the listeners
		/// below, because they use the windows, rocket and hooks it creates.
		/// </summary>
		protected override void onStartEndProcess()
		{
			GameContext.Cursors.readCursorTextures(CursorAnimations.GetCursorFrames());

			// Gameplay modes are registered by index 0 to 2. Their names become the prefixes of
			// the per-mode stats keys written on level completion.
			GameContext.RegisterGameplayMode(0, EgyptStrings.str_newbie, true, true);
			GameContext.RegisterGameplayMode(1, EgyptStrings.str_expert, true, false);
			GameContext.RegisterGameplayMode(2, EgyptStrings.str_relax, false, true);

			initGameLogic();
			initGUI();
			started();

			// Every window load starts a 0.5 unshading tween. The main menu additionally sets up
			// the player profile and fades in. In debug mode a non-negative fast-run number n
			// fires "PLAY_LEVEL_n" (for example 3 gives "PLAY_LEVEL_3"), which the ActionEvent
			// listener's default branch turns into playLevel("3").
			GameContext.Events.registerListener(delegate (UIWindowLoadedEvent evt)
			{
				GameContext.Levels.createUnshadingTween(0.5f);

				if (evt.windowPath == str_DataWindows_mainMenuStandard)
				{
					onMainMenuLoaded(evt.windowObject);
					GameContext.Levels.fadingOn();
					if (AppConfig2.IsDebugMode() && AppConfig2.GetFastRunLevelNumber() >= 0)
					{
						GameContext.Events.fireEvent(new ActionEvent("PLAY_LEVEL_" + AppConfig2.GetFastRunLevelNumber(), null));
					}
				}
			});

			// Screen-size changes only re-fit the outer borders.
			GameContext.Events.registerListener(delegate (ResolutionChangedEvent evt)
			{
				this.onChangeScreenSize();
			});

			CheatCommands.RegisterShortcuts();

			GameContext.Levels.setLevelObjectType(typeof(EgyptLevel));

			CameraUtils.setBackgroundAlpha(1);

			// While a tutorial waits for a button click on an entity, the main panel's target
			// entity is freed. The next listener does the same for plain entity clicks.
			GameContext.Events.registerListener(delegate (WaitForActionExpressionEvent evt)
			{
				if (evt.isListeningStarted && TutorialManager.isTutorialActive() && evt.action.StartsWith("buttonClick:Entity"))
				{
					myLevelMainUIWindow.myLevelMainPanel.freeTargetEntity();
				}
			});

			GameContext.Events.registerListener(delegate (WaitForClickOnEntityExpressionEvent evt)
			{
				if (evt.isListeningStarted && TutorialManager.isTutorialActive())
				{
					myLevelMainUIWindow.myLevelMainPanel.freeTargetEntity();
				}
			});

			// Loading text is built once, hidden, attached to the root and placed below the screen
			// centre at y -2.6; the preloader methods only toggle it.
			myLoadingText = BaseObject.createObject<TextObjectTMP>();
			myLoadingText.name = "LoadingText";
			PositionUtils.SetLocalPositionZ(myLoadingText.getRectTransform(), 1f);
			myLoadingText.setAlignment("Center");
			myLoadingText.setFontStyle(Str.create("BrushtypeSemiboldNormalYellow44_OutlineDarkRed"));
			myLoadingText.setText("%loading%");
			myLoadingText.setActive(false);
			GameContext.AddRootChild(myLoadingText);
			myLoadingText.transform.localPosition = new Vector3(0, -2.6f, 0);

			// Scene-load start shows the delayed preloader, and any other LoadSceneEvent hides it.
			GameContext.Events.registerListener(delegate (LoadSceneEvent evt)
			{
				if (evt.isStarted)
				{
					showPreloader();
				}
				else
				{
					hidePreloader();
				}
			});

			// Clicking an entity whose name component equals "easterEgg" removes the collider from
			// its base object. Entities without a name component yield null through ?. and are
			// skipped.
			GameContext.Events.registerListener(delegate (EntityClickEvent evt)
			{
				var easterEggComponent = evt.myEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
				if (easterEggComponent?.Name == str_easterEgg)
				{
					var targetComponent = evt.myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
					if (targetComponent != null)
					{
						var script = targetComponent.getBaseObject();
						script.removeCollider();
					}
				}
			});
		}

		/// <summary>
		/// Starts the coroutine that reveals the loading text after 0.3 seconds. If hidePreloader
		/// runs first, the text never appears, so short loads show nothing.
		/// </summary>
		private void showPreloader()
		{
			myLoadingTextCoroutine = StartCoroutine(loadingTextCoroutine());
		}

		/// <summary>
		/// Hides the text and stops the coroutine; both steps are null-guarded, so this can run
		/// before any preloader was shown.
		/// </summary>
		private void hidePreloader()
		{
			if (myLoadingText != null)
				myLoadingText.setActive(false);
			if (myLoadingTextCoroutine != null)
				StopCoroutine(myLoadingTextCoroutine);
		}

		private IEnumerator loadingTextCoroutine()
		{
			yield return new WaitForSeconds(0.3f);
			if (myLoadingText != null)
				myLoadingText.setActive(true);
		}

		/// <summary>
		/// Called every frame from Update. It returns early outside a level, without a level
		/// object, or when the level cannot receive events. It handles only clicks whose top
		/// collision does not belong to an object inside a window.
		/// </summary>
		private void processShortcuts()
		{
			if (!LevelManager.InLevel)
			{
				return;
			}

			LevelObject levelObject = LevelObject.getLevelObject();
			if (levelObject == null)
			{
				return;
			}

			if (!GameContext.Windows.isWindowAccessibleForEvents(levelObject))
			{
				return;
			}

			if (GameContext.Windows.isAnyClicked())
			{
				Collider collider = GameContext.Windows.getTopCollision().collider;
				if (collider != null)
				{
					BaseObject so = GameContext.Windows.getRegisteredCollider(collider);
					if (so != null)
					{
						// Walks the parent-window chain to its root; a non-null result means the
						// click landed on window UI, so the level-side handling below is skipped.
						UIWindowBaseObject toplevel = so.getParentWindow();
						UIWindowBaseObject topmost = null;
						while (toplevel != null)
						{
							topmost = toplevel;
							toplevel = toplevel.getParentWindow();
						}

						if (topmost != null)
						{
							return;
						}
					}
				}

				// Only the first level click after gameplay starts does this. The flag is cleared
				// at once, and the ClickBlocker paused in onLevelLoadedHandler is released 100
				// ticker units later.
				if (myWaitForFirstClick)
				{
					myWaitForFirstClick = false;
					GameContext.PrimaryTicker.Add(100, delegate ()
					{
						ClickBlocker.setPaused(false);
					}, "unpause", false, 0);
				}
			}

		}

		/// <summary>
		/// Forces Unity quality level 0, applying expensive changes immediately.
		/// </summary>
		public void initGUI()
		{
			QualitySettings.SetQualityLevel(0, true);
		}

		/// <summary>
		/// Installed as GameObjectDescriptorManager.bindHook in initGameLogic; binding an entity
		/// only positions and animates its indicator.
		/// </summary>
		public static void bindHandler(Entity entity, GameObjectDescriptor god)
		{
			arrangeIndicators(entity, god);
		}

		/// <summary>
		/// Unbind hook: removes the name-based selector, clears the left-button click listener on
		/// the entity's base object, then destroys its indicator.
		/// </summary>
		public static void unbindHandler(Entity entity, GameObjectDescriptor god)
		{
			ObjectSelector.removeObjectSelector(SetSelectorByObjName.str_SetSelectorByObjName, entity);
			TransformComponent shared = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			shared.getBaseObject().setLBClickListener(null);

			removeIndicators(entity, god);
		}

		/// <summary>
		/// The indicator is detached from the animator's reference parts before it is destroyed,
		/// and only when it exists and is still alive.
		/// </summary>
		private static void removeIndicators(Entity entity, GameObjectDescriptor god)
		{
			MeshAnimationState shared = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			BaseObject eobj = shared.meshAnimator;
			BaseObject indicator = eobj.getReferencePart(SystemStrings.str_indicator);
			if (indicator != null && indicator.isAlive())
			{
				eobj.removeReferencePart(SystemStrings.str_indicator);
				indicator.destroy();
			}
		}

		/// <summary>
		/// Places the indicator in the grid layer at z -100, with x and y rounded to two digits.
		/// yCorrector is subtracted from y, so passing the indicator's bounds min y (for example
		/// -0.2) raises it by 0.2.
		/// </summary>
		static private void arrangeIndicator(Entity entity, BaseObject indicator, Vector3 indicatorsPosition, float xCorrector, float yCorrector, bool isMoving)
		{
			LevelObject levelObject = LevelObject.getLevelObject();
			float newPositionX = NIMathUtils.roundXdigits(indicatorsPosition.x + xCorrector, 2);
			float newPositionY = NIMathUtils.roundXdigits(indicatorsPosition.y - yCorrector, 2);
			levelObject.getGridLayer().addChild(indicator, new Vector3(newPositionX, newPositionY, -100), false);

			// Moving indicators bob 0.16 upward and back with two ease-in-out slides of 1.05 each,
			// combined into one sequence.
			if (isMoving)
			{
				Vector3 indicatorPosition = indicator.transform.position;
				Vector2 from = new Vector2(indicatorPosition.x, indicatorPosition.y);
				Vector2 to = new Vector2(indicatorPosition.x, indicatorPosition.y + 0.16f);
				Tween tween1 = EffectFactory.SlideEffect(indicator.transform, from, to, true, 1.05f, EaseFunctions.EaseInOut);
				Tween tween2 = EffectFactory.SlideEffect(indicator.transform, to, from, true, 1.05f, EaseFunctions.EaseInOut);
				TweenSequence seq = new TweenSequence(new Tween[] { tween1, tween2 }, true);
				seq.setAddRemainder(true);

				// The sequence is started unless debug mode is on and the EnableMovingIndicators
				// debug flag (default true) is false.
				if (!AppConfig2.IsDebugMode() || AppConfig2.IsDebugMode() && DebugConfig.getBool("EnableMovingIndicators", true))
				{
					TweenManager.Add(seq);
				}

				// When the indicator is destroyed, the tween stored under the indicator key on the
				// entity's TweenComponent is destroyed with it. The sequence is stored there only
				// when the entity has that component.
				indicator.addDestroyHandler(delegate
				{
					TweenComponent component = entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex);
					if (component != null)
					{
						component.destroyTween(SystemStrings.str_indicator);
					}
				});

				TweenComponent tweenComponent = entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex);
				if (tweenComponent != null)
				{
					entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex).addTween(SystemStrings.str_indicator, seq);
				}
			}
		}

		/// <summary>
		/// Positions the entity's indicator reference part above the entity; entities without an
		/// indicator part are left alone.
		/// </summary>
		private static void arrangeIndicators(Entity entity, GameObjectDescriptor god)
		{
			TransformComponent transformComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			BaseObject indicatedObject = transformComponent.getBaseObject();

			Bounds indicatedBounds = indicatedObject.calculateFrameAABB();
			float minX, maxX;
			// A negative flip coefficient reverses the order of the bounds after multiplication,
			// so max and min are swapped to keep minX <= maxX. For example, bounds -1..3 with flip
			// -1 give minX -3 and maxX 1.
			if (transformComponent.getFlipCoeff() > 0)
			{
				minX = indicatedBounds.min.x * transformComponent.getFlipCoeff();
				maxX = indicatedBounds.max.x * transformComponent.getFlipCoeff();
			}
			else
			{
				minX = indicatedBounds.max.x * transformComponent.getFlipCoeff();
				maxX = indicatedBounds.min.x * transformComponent.getFlipCoeff();
			}

			BaseObject indicator = indicatedObject.getReferencePart(SystemStrings.str_indicator);
			if (indicator == null)
			{
				return;
			}

			Vector3 indicatorsPosition;

			// A dot named after the indicator on the entity takes priority; the fallback below is
			// used only when no such dot exists.
			Dot indicatorsTargetCenter = DotRegistry.FindFirstDotByName(entity, SystemStrings.str_indicator);
			if (indicatorsTargetCenter != null)
			{
				Vector3 specificPosition = DotRegistry.ComputeDotPosition(entity, indicatorsTargetCenter, null, false);
				indicatorsPosition = new Vector3(specificPosition.x, specificPosition.y, -90);
			}
			else
			{
				// maxX - (maxX - minX) / 2 is the horizontal middle of the flipped bounds, for
				// example minX -1 and maxX 3 give 1. y is the top of the bounds scaled by the
				// entity's Y scale.
				indicatorsPosition = new Vector3(transformComponent.x + maxX - (maxX - minX) / 2, transformComponent.y + indicatedBounds.max.y * transformComponent.getScaleY(), -90);
			}

			// The indicator's own bounds min y is passed as yCorrector, so the indicator's frame
			// is offset by its lower bound from the target point.
			Bounds indicatorBounds = indicator.calculateFrameAABB();
			arrangeIndicator(entity, indicator, indicatorsPosition, 0, indicatorBounds.min.y, true);
		}

		/// <summary>
		/// Builds the long-lived game logic objects and listeners. The local fogScreen is captured
		/// by the levelCompleted closures, so the delayed job destroys the fog created by the same
		/// trigger.
		/// </summary>
		public void initGameLogic()
		{
			BaseObject fogScreen = null;

			// These hooks run bindHandler and unbindHandler whenever descriptors bind or unbind
			// entities.
			GameObjectDescriptorManager.bindHook = bindHandler;
			GameObjectDescriptorManager.unbindHook = unbindHandler;

			registerWindowFabrics();
			registerManuscriptFabrics();

			// Central dispatcher for navigation and menu ActionEvent strings; unknown actions fall
			// through to the PLAY_LEVEL_ prefix check.
			GameContext.Events.registerListener(delegate (ActionEvent evt)
			{
				switch (evt.ACTION)
				{
					case "REPLAY_LEVEL":
						replayLevel();
						break;
					case "PLAY_NEXT_LEVEL":
						playNextLevel();
						break;
					// Replays only when the confirmation's action button is pressed; cancelling
					// does nothing here.
					case "REPLAY_LEVEL_WITH_CONFIRMATION":
						{
							ConfirmationWindowMesh window = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetConfirmationWindowPath(), WindowType.System, null);
							window.setFirstText("%RESTART_LEVEL?%");
							window.setActionButtonText("%YES_BTN%");
							window.setCancelButtonText("%NO_BTN%");
							window.setActionDelegate(delegate ()
							{
								replayLevel();
							});
							break;
						}
					// Pausing is refused while the pause window is already active, in darken mode,
					// during a tutorial, while the level start window is active, while a foreword
					// comic exists, or while the achievement tooltip is shown.
					case "PAUSE_GAME":
						if (myPauseWindow != null && !myPauseWindow.isActive() && !TutorialManager.isDarkenMode && !TutorialManager.isTutorialActive())
						{
							if (!EgyptLevel.myLevelStartWindow || !EgyptLevel.myLevelStartWindow.isActive())
							{
								if (LevelObject.getLevelObject().getForewordComics() == null)
								{
									if (myAchieveFoundTooltip == null || !myAchieveFoundTooltip.isActive())
									{
										// The current tutorial-script state is saved to
										// OptionsWindow.lastTutorialScriptsState, and tutorial
										// scripts are disabled only when they were enabled.
										OptionsWindow.lastTutorialScriptsState = ManuscriptEngine.isEnabledScriptsForType(SystemStrings.str_tutorial);
										if (OptionsWindow.lastTutorialScriptsState)
										{
											ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, false);
										}

										myPauseWindow.showNow();
									}
								}
							}
						}

						break;
					// After confirmation, sounds stop. If the map was last entered via
					// GOTO_DEBUG_MAP, the debug map is reloaded and the stat is left unchanged;
					// otherwise "GOTO_MAP_WITH_CONFIRMATION" is stored as the last entry and the
					// normal map loads.
					case "GOTO_MAP_WITH_CONFIRMATION":
						{
							ConfirmationWindowMesh window = GameContext.Windows.openWindowWithFog<ConfirmationWindowMesh>(AppConfig2.GetConfirmationWindowPath(), WindowType.System, null);
							window.setFirstText("%GOTO_MAP?%");
							window.setActionButtonText("%YES_BTN%");
							window.setCancelButtonText("%NO_BTN%");
							window.setActionDelegate(delegate ()
							{
								GameContext.SceneRouter.stopAllSounds();

								if (GameContext.Stats.getString("LAST_MAP_ENTER_ACTION") == "GOTO_DEBUG_MAP")
								{
									GameContext.Levels.loadLevelOrWindow(str_DataWindows_debugMap, 0);
								}
								else
								{
									GameContext.Stats.setString("LAST_MAP_ENTER_ACTION", evt.ACTION);
									GameContext.Levels.loadLevelOrWindow(str_DataWindows_map, 0);
								}
							});
						}
						break;
					case "GOTO_MAP_FROM_LOBBY":
					// The entry action is recorded first. The "Map" briefing plays only while
					// MAP_COMICS_PLAYED is false, and the flag is set in its completion callback
					// just before the map loads.
					case "GOTO_MAP":
						GameContext.Stats.setString("LAST_MAP_ENTER_ACTION", evt.ACTION);
						if (GameContext.Stats.getBool("MAP_COMICS_PLAYED", false))
						{
							GameContext.Levels.loadLevelOrWindow(str_DataWindows_map, 0);
						}
						else
						{
							loadAndRunBriefing(false, "Map", delegate
							{
								GameContext.Stats.setBool("MAP_COMICS_PLAYED", true);
								GameContext.Levels.loadLevelOrWindow(str_DataWindows_map, 0);
							});
						}
						break;
					case "GOTO_DEBUG_MAP":
						GameContext.Stats.setString("LAST_MAP_ENTER_ACTION", evt.ACTION);
						GameContext.Levels.loadLevelOrWindow(str_DataWindows_debugMap, 0);
						break;
					case "GOTO_MENU":
						GameContext.Levels.loadLevelOrWindow(str_DataWindows_mainMenuStandard, 0);
						break;
					case "GOTO_GIFTS":
						GameContext.Windows.openWindowWithShadingTween<GiftsWindow>(str_DataWindows_gifts, WindowType.System, true);
						break;
					case "GOTO_OPTIONS":
						GameContext.Windows.openWindowWithFog<EgyptOptionsWindow>(str_DataWindows_options, WindowType.System, w => EffectFactory.SinkEffect(w));
						break;
					case "GOTO_ACHIEVES":
						GameContext.Windows.openWindowWithFog<AchievesWindow>(str_DataWindows_achieves, WindowType.System, w => EffectFactory.SinkEffect(w));
						break;
					case "GOTO_SCIENCE":
						GameContext.Windows.openWindowWithShadingTween<ScienceWindow>(str_DataWindows_ScienceBox, WindowType.System, true);
						break;
					case "GOTO_AUTHORS":
						openAuthorsWindow();
						break;
					case "CHANGE_PLAYER":
						openChangePlayerWindow();
						break;
					case "ADD_GLOBAL_RESOURCE":
						addGlobalResource();
						break;
					default:
						// Any action starting with "PLAY_LEVEL_" passes its suffix to playLevel,
						// for example "PLAY_LEVEL_12" gives "12".
						if (evt.ACTION.IndexOf("PLAY_LEVEL_") == 0)
						{
							playLevel(evt.ACTION.Substring("PLAY_LEVEL_".Length));
						}

						break;
				}
			});

			myLevelMainUIWindow = BaseObject.createObject<egypt.ui.LevelMainUIWindow>();
			myLevelMainUIWindow.setActive(false);
			myLevelMainUIWindow.transform.parent = this.transform;

			// The rocket is static and created only once, placed at z 510 behind the scene,
			// hidden, with its particles stopped until startFireworks.
			if (myRocket == null)
			{
				myRocket = BaseObject.createObject<PrefabObject>();
				myRocket.setFromResource(Str.create("Prefabs/Rocket"));
				GameContext.AddRootChild(myRocket);
				myRocket.transform.localPosition = new Vector3(0, -5, 510);
				myRocket.setActive(false);
				myRocketParticleSystem = myRocket.getPrefabInstance().GetComponent<ParticleSystem>();
				myRocketParticleSystem.Stop();
			}

			// Opened through the window manager so it is fully built, then hidden and reparented
			// to the root for later use; the win popup and pause window below follow the same
			// pattern.
			myAchieveFoundTooltip = GameContext.Windows.openWindow<egypt.ui.AchieveFoundWindow>(str_DataWindows_AchieveFound, WindowType.SystemTop, null, false);
			myAchieveFoundTooltip.myPositionOffset = new Vector3(0.29f, AppConfig.AchieveTooltipOffsetY, -1f);
			myAchieveFoundTooltip.hideNow();
			GameContext.AddRootChild(myAchieveFoundTooltip);

			createOuterBorders();

			GameContext.Events.registerListener(delegate (BordersRefreshEvent evt)
			{
				setOuterBordersVisible(!GameContext.IsEditorRunning());
			});

			myLevelWinPopup = GameContext.Windows.openWindow<egypt.ui.LevelWinPopup>(str_DataWindows_LevelWinPopup, WindowType.System, null, false);
			myLevelWinPopup.hideNow();
			GameContext.AddRootChild(myLevelWinPopup);

			if (AppConfig2.IsCollectorsEdition())
			{
				myPauseWindow = GameContext.Windows.openWindow<egypt.ui.UIWindowPauseObject>(str_DataWindows_PauseGameBox, WindowType.System, null, false);
			}
			else
			{
				myPauseWindow = GameContext.Windows.openWindow<egypt.ui.UIWindowPauseObject>(str_DataWindows_PauseGameBoxStandard, WindowType.System, null, false);
			}

			myPauseWindow.hideNow();
			GameContext.AddRootChild(myPauseWindow);

			// Handles trigger completions from game logic. The parameter is cast to string for
			// craft.open, while achieveCompleted uses ToString.
			GameContext.Events.registerListener(delegate (TriggerCompletedEvent action)
			{
				string actionTrigger = action.TRIGGER_ACTION;
				switch (actionTrigger)
				{
					case "craft.open":
						GameContext.ObjectDescriptors.getCraftRecipeByName(Str.create((string)action.myParameter)).setIsOpenByUser(true);
						GameContext.Events.fireEvent(new CraftRecipeOpenEvent((string)action.myParameter));
						break;
					case "achieveCompleted":
						string achieveName = action.myParameter.ToString();
						AchieveManager.setAchieveCompleted(achieveName, true);
						break;
					case "levelCompleted":
						// A top-level fog screen covers the scene until the delayed completion job
						// destroys it.
						fogScreen = GameContext.Windows.createFogScreen(WindowType.SystemTop);
						fogScreen.name = "fog: levelCompleted";

						LevelObject levelObject = LevelObject.getLevelObject();
						Guard.NullLocalVariable(levelObject, nameof(levelObject));
						levelObject.setCompleted(true);
						// Time is taken only for numbered levels (levelNum >= 0) in a visible
						// gameplay mode; otherwise it stays 0.
						int levelTime = 0;
						int levelNum = levelObject.getLevelNum();
						if (levelNum >= 0)
						{
							if (GameContext.IsCurrentModeVisible())
							{
								levelTime = (int)GameContext.GetLevelTime();
							}
						}

						GameContext.Events.fireEvent(new ActionEvent("levelCompleted", null));

						// Stats and fireworks are deferred to a PrimaryTicker job with delay 0.
						// The job repeats the levelNum >= 0 check, so unnumbered levels record
						// nothing.
						GameContext.PrimaryTicker.Add(0, delegate
						{
							if (levelNum >= 0)
							{
								// Looping fireworks with two sound bursts, one at once and one
								// 3000 later.
								startFireworks(true);
								playFireworksSound(0);
								playFireworksSound(3000);

								// While darken is active the rocket is hidden, and it is shown
								// again when darken ends.
								if (myDarkenEventListener == null)
								{
									myDarkenEventListener = GameContext.Events
																.registerListener(delegate (DarkenEvent evt)
																{
																	if (myRocket != null)
																	{
																		myRocket.setActive(!evt.isDarken);
																	}
																});
								}
								else
								{
									myDarkenEventListener.listen();
								}

								// Level time is read again when the job runs, so the stored time
								// reflects that moment.
								if (GameContext.IsCurrentModeVisible())
								{
									levelTime = (int)GameContext.GetLevelTime();
								}

								GameContext.GameLogic.setVariableValue(SystemStrings.str_lastLevelTime, levelTime);
								int newStarsAmount = EgyptLogicHelper.getLevelStarsAmount(levelTime, levelObject);
								GameContext.GameLogic.setVariableValue(SystemStrings.str_lastLevelStars, newStarsAmount);

								// Stats keys are prefixed with the current gameplay mode name, for
								// example "<mode>_STARS_LEVEL_4", so each mode keeps separate
								// progress.
								string profileName = GameContext.GetCurrentGameplayMode().String;
								int previousStarsAmount = GameContext.Stats.getInt(profileName + "_STARS_LEVEL_" + levelNum);
								// Science points grow only by the improvement in stars. Going from
								// 1 to 3 stars adds 2 points and sets lastSciencePoints to 2;
								// equal or fewer stars change nothing.
								if (newStarsAmount > previousStarsAmount)
								{
									GameContext.Stats.setInt(profileName + "_STARS_LEVEL_" + levelNum, newStarsAmount);
									int sciencePoints = GameContext.Stats.getInt(profileName + "_SCIENCE_POINTS");
									sciencePoints = sciencePoints + (newStarsAmount - previousStarsAmount);
									GameContext.Stats.setInt(profileName + "_SCIENCE_POINTS", sciencePoints);
									GameContext.GameLogic.setVariableValue(EgyptStrings.str_lastSciencePoints, newStarsAmount - previousStarsAmount);
									GameContext.Stats.setInt(profileName + "_STARS_LEVEL_" + levelNum, newStarsAmount);
								}

								// The level is marked completed and its play counter is increased
								// by one on every completion.
								GameContext.Stats.setBool(profileName + "_WAS_LAST_PLAYED_LEVEL_COMPLETED", true);
								GameContext.Stats.setBool(profileName + "_COMPLETED_LEVEL_" + levelNum, true);
								int playTimes = GameContext.Stats.getInt(profileName + "_PLAY_TIMES_LEVEL_" + levelNum);
								GameContext.Stats.setInt(profileName + "_PLAY_TIMES_LEVEL_" + levelNum, playTimes + 1);

								int bestTime = GameContext.Stats.getInt(profileName + "_BEST_TIME_LEVEL_" + levelNum);
								// A stored best time of zero or less is always replaced, even by a
								// time of 0. Otherwise only a positive faster time wins: best 120
								// and time 95 stores 95, while time 0 keeps 120.
								if (bestTime <= 0 || bestTime > 0 && levelTime > 0 && levelTime < bestTime)
								{
									GameContext.Stats.setInt(profileName + "_BEST_TIME_LEVEL_" + levelNum, levelTime);
									bestTime = levelTime;
								}

								GameContext.GameLogic.setVariableValue(SystemStrings.str_lastLevelBestTime, bestTime);

								// A level with a gift index marks that gift found when its gift
								// variable is positive.
								string giftIndex = levelObject.getLevelString(EgyptStrings.str_giftIndex).String;
								if (!string.IsNullOrEmpty(giftIndex))
								{
									int giftVariableSrcValue = EgyptLogicHelper.getGiftVariableValue(giftIndex);
									if (giftVariableSrcValue > 0)
									{
										EgyptLogicHelper.setGiftFound(giftIndex);
									}
								}
							}
						}, "levelCompleted", false, 0);

						showUI(true);
						// The configured delay is reduced by the measured elapsed milliseconds and
						// clamped at zero, so the ticker never gets a negative delay.
						int delay = AppConfig.LevelCompletedEventDelay;
						float start = Time.realtimeSinceStartup;
						int dt = (int)((Time.realtimeSinceStartup - start) * 1000f);
						int actualDelay = delay - dt;
						if (actualDelay < 0)
							actualDelay = 0;

						// The delayed job pauses clicks, removes the fog, stops darken handling
						// and fireworks, then runs the afterword. Only after the afterword does it
						// stop achievement listening, show the win popup and replace the music
						// with the win sound.
						Job jobLevelCompleted = GameContext.SecondaryTicker.Add(actualDelay, delegate
						{
							ClickBlocker.setPaused(true);

							if (fogScreen != null)
							{
								fogScreen.destroy();
							}

							if (myDarkenEventListener != null)
								myDarkenEventListener.unlisten();

							stopAndHideFireworks();

							processAfterword(levelObject, delegate
							{
								AchieveManager.stopListen();
								myLevelWinPopup.initialize();
								myLevelWinPopup.show();

								GameContext.SceneRouter.enableMusic(false);
								GameContext.SceneRouter.stopAllSounds();
								GameContext.SceneRouter.playSound("win_window", false, 8, false);
							});
						}, "LevelCompletedJob", false, 0);
						// If the level is destroyed before the delayed job runs, the job is
						// cancelled so it cannot touch a dead level.
						levelObject.addDestroyHandler(delegate
						{
							GameContext.SecondaryTicker.Cancel(jobLevelCompleted);
						});
						break;
				}
			});

			// Sets a game-logic variable to the event amount; names without a variable are
			// ignored.
			GameContext.Events.registerListener(delegate (ResourceSetEvent action)
			{
				CalcVarBase var = GameContext.GameLogic.tryGetVariable(action.RESOURCE_NAME);

				if (var != null)
				{
					var.setValue(action.AMOUNT);
				}
			});

			// Characters get a WorkComponent and PositionProvider from the pool when missing.
			// Speeds are delegates evaluated on each call, so coefficient changes apply
			// immediately.
			GameContext.ObjectDescriptors.registerRoleTypeHandler(SystemStrings.str_character, delegate (Entity character, Str role)
			{
				WorkComponent workComponent = character.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
				if (workComponent == null)
					workComponent = character.AddComponent<WorkComponent>(GameContext.ParticlePool.CreateComponent<WorkComponent>());
				PositionProvider movingComponent = character.GetComponent<PositionProvider>(PositionProvider.TypeIndex);
				if (movingComponent == null)
					movingComponent = character.AddComponent<PositionProvider>(GameContext.ParticlePool.CreateComponent<PositionProvider>());

				if (role == SystemStrings.str_worker)
				{
					// Worker speed multiplies the base by both run coefficients and by the science
					// item 0 bonus when explored. For example, 2 × 1 × 1.5 × 1.2 gives 3.6.
					movingComponent.provider = delegate ()
					{
						return AppConfig.WorkerSpeed * EELevelObject.myCharacterRunSpeedCoeff * EELevelObject.myWorkerRunSpeedCoeff * (EgyptLogicHelper.isScienceItemExplored(0) ? AppConfig.ScienceItem0Coeff : 1f);
					};
					workComponent.myJobSpeed = delegate ()
					{
						return EELevelObject.myCharacterJobSpeedCoeff * EELevelObject.myWorkerJobSpeedCoeff;
					};
				}
				else
				{
					// Non-worker characters use CharacterSpeed with both run coefficients but no
					// science bonus, and only the character job coefficient.
					movingComponent.provider = delegate ()
					{
						return AppConfig.CharacterSpeed * EELevelObject.myCharacterRunSpeedCoeff * EELevelObject.myWorkerRunSpeedCoeff;
					};
					workComponent.myJobSpeed = delegate ()
					{
						return EELevelObject.myCharacterJobSpeedCoeff;
					};
				}
			});

			// The "people" role uses only the character run and job coefficients.
			GameContext.ObjectDescriptors.registerRoleTypeHandler(Str.create("people"), delegate (Entity character, Str role)
			{
				WorkComponent workComponent = character.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
				if (workComponent == null)
					workComponent = character.AddComponent<WorkComponent>(GameContext.ParticlePool.CreateComponent<WorkComponent>());
				PositionProvider movingComponent = character.GetComponent<PositionProvider>(PositionProvider.TypeIndex);
				if (movingComponent == null)
					movingComponent = character.AddComponent<PositionProvider>(GameContext.ParticlePool.CreateComponent<PositionProvider>());
				movingComponent.provider = delegate ()
				{
					return AppConfig.CharacterSpeed * EELevelObject.myCharacterRunSpeedCoeff;
				};
				workComponent.myJobSpeed = delegate ()
				{
					return EELevelObject.myCharacterJobSpeedCoeff;
				};
			});
		}

		/// <summary>
		/// Sets looping through the particle system's main module, then plays and shows the rocket.
		/// </summary>
		public static void startFireworks(bool loop = false)
		{
			ParticleSystem.MainModule main = myRocketParticleSystem.main;
			main.loop = loop;
			myRocketParticleSystem.Play();
			myRocket.setActive(true);
		}

		public static void stopAndHideFireworks()
		{
			myRocketParticleSystem.Stop();
			myRocket.setActive(false);
		}

		/// <summary>
		/// Schedules four sounds relative to delay at +0, +1500, +2250 and +2500; a delay of 3000
		/// plays them at 3000, 4500, 5250 and 5500.
		/// </summary>
		public void playFireworksSound(int delay)
		{
			GameContext.PrimaryTicker.Add(delay,
				delegate
				{
					GameContext.SceneRouter.playSound("fireworks1", false, 8, false);
				}, "FireLaunch", false, 0);
			GameContext.PrimaryTicker.Add(delay + 1500,
				delegate
				{
					GameContext.SceneRouter.playSound("fireworks2", false, 8, false);
				}, "FireBoom1", false, 0);
			GameContext.PrimaryTicker.Add(delay + 2250,
				delegate
				{
					GameContext.SceneRouter.playSound("fireworks2", false, 8, false);
				}, "FireBoom2", false, 0);
			GameContext.PrimaryTicker.Add(delay + 2500,
				delegate
				{
					GameContext.SceneRouter.playSound("fireworks3", false, 8, false);
				}, "FireAfter", false, 0);
		}

		/// <summary>
		/// Builds 25.6 × 7.4 planes at y 12.8 and -12.8 using the HSBA shader with a fixed adjust
		/// vector. The side borders come from the same "earleft" animator, with the right one
		/// mirrored by scale X -1.
		/// </summary>
		private void createOuterBorders()
		{
			myScreenBordersHolder = BaseObject.createObject<BaseObject>();
			myScreenBordersHolder.name = "ScreenBordersHolder";
			GameContext.AddRootChild(myScreenBordersHolder);

			BaseObject screenBorderObjectTop = BaseObject.createObject<BaseObject>();
			screenBorderObjectTop.name = "screenBorderObjectTop";
			MeshUtils.createPlaneMesh(screenBorderObjectTop, 25.6f, 7.4f);
			myScreenBordersHolder.addChild(screenBorderObjectTop, new Vector3(0, 12.8f, 0), false);
			MeshRenderer renderer = screenBorderObjectTop.GetComponent<MeshRenderer>();
			renderer.material.shader = MaterialUtils.shaderHSBA;
			renderer.material.SetVector("_HSLAAdjust", new Vector4(0, 0, -100, 1));

			BaseObject screenBorderObjectBottom = BaseObject.createObject<BaseObject>();
			screenBorderObjectBottom.name = "screenBorderObjectBottom";
			MeshUtils.createPlaneMesh(screenBorderObjectBottom, 25.6f, 7.4f);
			myScreenBordersHolder.addChild(screenBorderObjectBottom, new Vector3(0, -12.8f, 0), false);
			renderer = screenBorderObjectBottom.GetComponent<MeshRenderer>();
			renderer.material.shader = MaterialUtils.shaderHSBA;
			renderer.material.SetVector("_HSLAAdjust", new Vector4(0, 0, -100, 1));

			myScreenBorderObjectLeft = AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("earleft"), false, false);
			myScreenBorderObjectLeft.setSequence(SystemStrings.str_idle0, false);
			myScreenBorderObjectLeft.setFrame(0);
			myScreenBorderObjectLeft.registerForUpdates();
			myScreenBorderObjectLeft.name = "screenBorderObjectLeft";
			TransformComponent spriteComponent = myScreenBorderObjectLeft.getEntity().GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			// Width is measured on the left border at scale 1, before any stretching, and kept as
			// the reference for later rescaling.
			myScreenBorderObjectOriginalWidth = myScreenBorderObjectLeft.getBoundsMaxX(spriteComponent) - myScreenBorderObjectLeft.getBoundsMinX(spriteComponent);
			myScreenBordersHolder.addChild(myScreenBorderObjectLeft, new Vector3(CameraUtils.getMinX16x9() + myScreenBorderObjectLeft.getBoundsMinX(spriteComponent), 0, 0), false);

			myScreenBorderObjectRight = AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("earleft"), false, false);
			myScreenBorderObjectRight.setSequence(SystemStrings.str_idle0, false);
			myScreenBorderObjectRight.setFrame(0);
			myScreenBorderObjectRight.registerForUpdates();
			myScreenBorderObjectRight.name = "screenBorderObjectRight";
			spriteComponent = myScreenBorderObjectRight.getEntity().GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			spriteComponent.setScaleX(-1);
			spriteComponent.applyTransform();
			myScreenBordersHolder.addChild(myScreenBorderObjectRight, new Vector3(CameraUtils.getMaxX16x9() + myScreenBorderObjectRight.getBoundsMaxX(spriteComponent), 0, 0), false);

			updateOuterBordersSizeAndPosition();
		}

		/// <summary>
		/// nonTransGap is the distance from the 16:9 area's right edge to the camera's right edge.
		/// A larger gap stretches the borders: gap 3 over width 2 gives scale 1.5, and -1.5 on the
		/// mirrored right border.
		/// </summary>
		private void updateOuterBordersSizeAndPosition()
		{
			float nonTransGap = CameraUtils.getRightTopPoint().x - CameraUtils.getMaxX16x9();

			if (myScreenBorderObjectLeft != null)
			{
				TransformComponent spriteComponent = myScreenBorderObjectLeft.getEntity().GetComponent<TransformComponent>(TransformComponent.TypeIndex);

				if (nonTransGap > myScreenBorderObjectOriginalWidth)
				{
					spriteComponent.setScaleX(nonTransGap / myScreenBorderObjectOriginalWidth);
				}
				else
				{
					spriteComponent.setScaleX(1);
				}

				// Position is recomputed after scaling, because the bounds used for x depend on
				// the new scale.
				spriteComponent.x = CameraUtils.getMinX16x9() + myScreenBorderObjectLeft.getBoundsMinX(spriteComponent);
				spriteComponent.applyTransform();
			}

			if (myScreenBorderObjectRight != null)
			{
				TransformComponent spriteComponent = myScreenBorderObjectRight.getEntity().GetComponent<TransformComponent>(TransformComponent.TypeIndex);

				if (nonTransGap > myScreenBorderObjectOriginalWidth)
				{
					spriteComponent.setScaleX(-nonTransGap / myScreenBorderObjectOriginalWidth);
				}
				else
				{
					spriteComponent.setScaleX(-1);
				}

				spriteComponent.x = CameraUtils.getMaxX16x9() + myScreenBorderObjectRight.getBoundsMaxX(spriteComponent);
				spriteComponent.applyTransform();
			}
		}

		/// <summary>
		/// Shows or hides all outer borders through their shared holder; BordersRefreshEvent hides
		/// them while an editor is running.
		/// </summary>
		public void setOuterBordersVisible(bool isVisible)
		{
			if (myScreenBordersHolder != null)
			{
				myScreenBordersHolder.setActive(isVisible);
			}
		}

		public static AuthorsWindow openAuthorsWindow()
		{
			return GameContext.Windows.openWindowWithFog<EgyptAuthorsWindow>(str_DataWindows_authors, WindowType.System, w => EffectFactory.SinkEffect(w));
		}

		public static void openChangePlayerWindow()
		{
			GameContext.Windows.openWindowWithFog<EgyptChangePlayerWindow>(str_DataWindows_changePlayerWindow, WindowType.System, w => EffectFactory.SinkEffect(w));
		}

		/// <summary>
		/// Sets, rather than adds, 500 science points for each registered gameplay mode with a
		/// non-empty name.
		/// </summary>
		public static void addGlobalResource()
		{
			for (int i = 0; i < GameContext.GetGameplayModeCount(); i++)
			{
				Str variantName = GameContext.GetGameplayModeName(i);
				if (!Str.isNullOrEmpty(variantName))
				{
					GameContext.Stats.setInt(variantName + "_SCIENCE_POINTS", 500);
				}
			}
		}

		private void registerWindowFabrics()
		{
			GameContext.Windows.registerWindowFabric(str_DataWindows_mainMenuStandard, new MainMenuWindowFabric());
			GameContext.Windows.registerWindowFabric(str_DataWindows_map, new EgyptMapWindowFabric());
			// The normal map and the debug map are built by the same fabric type.
			GameContext.Windows.registerWindowFabric(str_DataWindows_debugMap, new EgyptMapWindowFabric());
			GameContext.Windows.registerWindowFabric(str_DataWindows_gifts, new GiftsWindowFabric());
			GameContext.Windows.registerWindowFabric(str_DataWindows_MessageGodBox, new GodBoxMessageWindowFabric());
		}

		private void registerManuscriptFabrics()
		{
			Manuscript.addFactoryClass(new OpenFaceTutorialBox());
			Manuscript.addFactoryClass(new OpenGodBoxExpression());
			Manuscript.addFactoryClass(new FreeSelectedEntity());
		}

		public override void onSetupEnumerations()
		{
			ButtonSkin.Initialize();
			FontStyles.RegisterFontStyles();
			AlignmentHelper.RegisterTextAlignments();
			CheckboxSkin.Initialize();
			ProgressbarSkins.RegisterProgressbarSkins();
			HoverableSpriteSkins.RegisterHoverableSpriteSkins();
		}

		public override void Update()
		{
			// Shortcut and first-click handling runs before the base update each frame.
			processShortcuts();
			base.Update();
			// Camera adjustment and layer exclusion run every frame, but only when no editor is
			// running.
			if (AppConfig2.IsAdjustCamera() && !GameContext.IsEditorRunning())
			{
				CameraUtils.adjustBetween_21x9_And_4x3(GameContext.MainCamera(), 5.4f);
				CameraUtils.excludeLayer(GameContext.MainCamera(), "Offscreen");
				CameraUtils.excludeLayer(GameContext.MainCamera(), "Offscreen1");
				CameraUtils.excludeLayer(GameContext.MainCamera(), "CompoundButton");
				CameraUtils.excludeLayer(GameContext.MainCamera(), "SlideArea");
			}
		}

		/// <summary>
		/// After the base switches player, the achievement config is loaded; a failure is
		/// registered and the reset still runs. Nine science counters, indices 0 to 8, are then set
		/// to 1 if explored and 0 if not, for example "global.science3.explore.counter".
		/// </summary>
		protected override void onChangePlayerHandler(IntValueEvent evt)
		{
			base.onChangePlayerHandler(evt);

			try
			{
				AchieveManager.loadConfig("achieve");
			}
			catch (Exception ex)
			{
				GameContext.Errors.registerException(ex, string.Empty);
			}

			AchieveManager.reset("achieve");
			for (int i = 0; i < 9; i++)
			{
				GameContext.GameLogic.setVariableValue(Str.create("global.science" + i + ".explore.counter"), EgyptLogicHelper.isScienceItemExplored(i) ? 1 : 0);
			}
		}
		private void onChangeScreenSize()
		{
			updateOuterBordersSizeAndPosition();
		}

		/// <summary>
		/// Initializes stats if needed before switching to the stored player. windowObject must be
		/// a MainMenuWindow because of the casts.
		/// </summary>
		private void onMainMenuLoaded(UIWindowBaseObject windowObject)
		{
			if (!GameContext.Stats.isAvaliable())
			{
				try
				{
					GameContext.Stats.init();
				}
				catch (Exception)
				{
					GameContext.Stats.release();
					InfoWindow infoWindow = GameContext.Windows.openWindowWithFog<InfoWindow>(str_DataWindows_infoWindow, WindowType.System, null);
					infoWindow.setInfoText("%USER_PROFILES_INFO_FILE_ERROR%");
					infoWindow.setClosedDelegate(delegate
					{
						GameContext.PrimaryTicker.Add(0, delegate
						{
							BaseBootManager.tryToChangePlayer(GameContext.Stats.getPlayerName(), null);
							((MainMenuWindow)windowObject).setUserName(GameContext.Stats.getUserProfileName());
						}, "SetOrCreatePlayerJob", false, 0);
					});

					return;
				}
			}

			BaseBootManager.tryToChangePlayer(GameContext.Stats.getPlayerName(), null);
			((MainMenuWindow)windowObject).setUserName(GameContext.Stats.getUserProfileName());
		}

		protected override void onLevelLoadedHandler(LevelLoadedEvent anEvent)
		{
			base.onLevelLoadedHandler(anEvent);

			// Level bookkeeping runs only when no editor is running.
			if (!GameContext.IsEditorRunning())
			{
				int levelNum = anEvent.levelObject.getLevelNum();

				// Records this level as the last played one and as not completed, under
				// gameplay-mode-prefixed keys.
				GameContext.Stats.setInt(GameContext.GetCurrentGameplayMode() + "_LAST_PLAYED_LEVEL", levelNum);
				GameContext.Stats.setBool(GameContext.GetCurrentGameplayMode() + "_WAS_LAST_PLAYED_LEVEL_COMPLETED", false);

				GameContext.Levels.createUnshadingTween(0.5f);
				myLevelMainUIWindow.initialize();
				showUI(true);

				GameContext.GameLogic.getVariable(SystemStrings.str_IsTutorialActive).setValue(0);

				// After the foreword, a pending briefing delegate runs instead of gameplay. It is
				// cleared before it is invoked, so it runs once.
				processForeword(anEvent.levelObject, delegate()
				{
					if (myBriefingCompletedDelegate != null)
					{
						JobCallback del = myBriefingCompletedDelegate;
						myBriefingCompletedDelegate = null;
						del();
					}
					else if (anEvent.levelObject != null)
					{
						// Clicks are paused; 100 ticker units later, achievements start listening,
						// the first-click wait is armed and level tasks begin.
						ClickBlocker.setPaused(true);
						GameContext.PrimaryTicker.Add(100, delegate ()
						{
							AchieveManager.startListen();
							myWaitForFirstClick = true;
							EELevelObject obj = (EELevelObject)anEvent.levelObject;
							obj.startTasksListening();
						}, "gameplay:started", false, 0);
					}
				});

				// Leaving a level stops achievement listening; achievements and stats are saved
				// here only when the level is not completed.
				anEvent.levelObject.addDestroyHandler(delegate
				{
					AchieveManager.stopListen();
					if (!anEvent.levelObject.isCompleted())
					{
						AchieveManager.save("achieve");
						GameContext.Stats.Save(false);
					}
				});

				// Production values are always rebuilt from their defaults, so repeated loads do
				// not accumulate bonuses. With default 5 and a delta of 2, each load sets 7 while
				// item 6 is explored and 5 when it is not.
				if (EgyptLogicHelper.isScienceItemExplored(6))
				{
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_gold_gold_production_1,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_gold_gold_production_1)) + AppConfig.ScienceItem6Delta);
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_gold_gold_production_2,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_gold_gold_production_2)) + AppConfig.ScienceItem6Delta);
				}
				else
				{
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_gold_gold_production_1,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_gold_gold_production_1)));
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_gold_gold_production_2,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_gold_gold_production_2)));
				}

				if (EgyptLogicHelper.isScienceItemExplored(8))
				{
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_stone_mine_production_1,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_stone_mine_production_1)) + AppConfig.ScienceItem8Delta);
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_stone_mine_production_2,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_stone_mine_production_2)) + AppConfig.ScienceItem8Delta);
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_food_food_production_1,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_food_food_production_1)) + AppConfig.ScienceItem8Delta);
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_food_food_production_2,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_food_food_production_2)) + AppConfig.ScienceItem8Delta);
				}
				else
				{
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_stone_mine_production_1,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_stone_mine_production_1)));
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_stone_mine_production_2,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_stone_mine_production_2)));
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_food_food_production_1,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_food_food_production_1)));
					GameContext.GameLogic.setVariableValue(EgyptStrings.str_item_food_food_production_2,
						TypeConvert.asInt(GameContext.GameLogic.getVariableDefaultValue(EgyptStrings.str_item_food_food_production_2)));
				}

				EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
				Str giftIndex = levelObject.getLevelString(EgyptStrings.str_giftIndex);

				// Gift caskets are removed when the level has no gift index or its gift is already
				// found. Each layer is scanned from its end, and only the first casket found in
				// that layer is destroyed.
				if (Str.isNullOrEmpty(giftIndex) || EgyptLogicHelper.isGiftFound(giftIndex.String))
				{
					for (int i = 0; i < AppConfig2.GetLayersNumber(); i++)
					{
						List<Entity> entities = levelObject.getEntities(i);
						for (int j = entities.Count - 1; j >= 0; --j)
						{
							Entity entity = entities[j];
							TransformComponent sharedScript = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
							if (sharedScript.getBaseObject() != null)
							{
								if (sharedScript.getBaseObject().name == "MA: casket2" || sharedScript.getBaseObject().name == "MA: casket1")
								{
									EntityUtils.destroyEntity(entity);
									break;
								}
							}
						}
					}
				}
			}
		}

		protected override void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
		{
			base.onLevelUnLoadedHandler(anEvent);

			showUI(false);
		}

		/// <summary>
		/// Source constants are read directly from AppConfig by key; the three methods below do the
		/// same for float, bool and Str.
		/// </summary>
		public override int getIntSourceConstant(string key)
		{
			return AppConfig.GetInt(key);
		}

		public override float getFloatSourceConstant(string key)
		{
			return AppConfig.GetFloat(key);
		}

		public override bool getBoolSourceConstant(string key)
		{
			return AppConfig.GetBool(key);
		}

		public override Str getStrSourceConstant(string key)
		{
			return AppConfig.GetString(key);
		}

		/// <summary>
		/// Returns the coefficient of the first matching pair: items with science item 1, buildings
		/// with 2, sculptures with 5. For example, a building with item 2 explored gets
		/// ScienceItem2Coeff, while unmatched or undescribed entities get 1.
		/// </summary>
		public override float getWorkTimeCoeff(Entity targetEntity)
		{
			GameObjectDescriptor objectDescriptor = GameContext.ObjectDescriptors.getGameObjectDescriptor(targetEntity);
			if (objectDescriptor != null)
			{
				if (objectDescriptor.getRoleType() == EgyptStrings.str_item && EgyptLogicHelper.isScienceItemExplored(1))
				{
					return AppConfig.ScienceItem1Coeff;
				}
				else if (objectDescriptor.getRoleType() == EgyptStrings.str_building && EgyptLogicHelper.isScienceItemExplored(2))
				{
					return AppConfig.ScienceItem2Coeff;
				}
				else if (objectDescriptor.getRoleType() == EgyptStrings.str_sculpture && EgyptLogicHelper.isScienceItemExplored(5))
				{
					return AppConfig.ScienceItem5Coeff;
				}
			}

			return 1f;
		}
	}
}
