/*
 * Runs the level's runtime setup and presentation. On load it reuses static bird flocks and can
 * run a start dialog behind a fog screen. It then shows the level-start window and a
 * click-to-continue prompt, and the first unblocked gameplay-pause event fires a
 * "gameplay:started" action. It also subscribes to game events to play sounds, count newly
 * completed tasks, tint gin-water effects and forward booster starts and finishes. Much of the
 * state is static, so every instance shares it and it outlives a single load: the start window,
 * prompt text, selector highlight and bird holders are built once and afterwards only shown or
 * hidden. The destroy handler registered in onLoaded hides these shared objects and clears the
 * listener holders.
 */
using System.Collections.Generic;
using egypt.ui;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.game.tutorial;
using ni.game.units;
using ni.manuscript;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ni.utils.calc;
using AppConfig = Alignments.AppConfig;
using AppConfig2 = Alignments.AppConfig2;
using FeatureList = Alignments.ActionList<ni.game.logic.features.FeatureBase>;
using EntityList = Alignments.ComponentList<App.Cheats.EntityBase>;
using HsbaConverter = CommandQueues.HsbaConverter;
using EffectFactory = Effects.EffectFactory;
using Tween = Effects.Tween;
using TweenManager = Effects.TweenManager;
using PositionUtils = Effects.PositionUtils;
using MeshAnimationState = App.Editor.Events.MeshAnimationState;
using TransformComponent = App.Editor.Events.TransformComponent;
using Entity = App.Editor.Events.Entity;
using EntityNameIndex = App.Editor.Events.EntityNameIndex;
using RendererHolder2 = App.Editor.Events.RendererHolder2;
using StopHandlerComponent = App.Editor.Events.StopHandlerComponent;
using TextHolder = App.Editor.Events.TextHolder;
using TweenComponent = App.Editor.Events.TweenComponent;
using ClickComponent = App.Editor.Events.ClickComponent;
using Job = App.Jobs.Job;
using GameContext = App.Jobs.GameContext;
using EaseFunctions = App.Cheats.EaseFunctions;
using EntityBase = App.Cheats.EntityBase;
using ClickBlocker = App.Cheats.ClickBlocker;
using VoiceEvent = Serialization.Values.VoiceEvent;
using WorkDataComponent = Serialization.Values.WorkDataComponent;
using DelayTween = ScreenEvents.DelayTween;
using GameplayPauseEvent = ScreenEvents.GameplayPauseEvent;
using TweenSequence = ScreenEvents.TweenSequence;

namespace egypt {
	
	public class EgyptLevel: EELevelObject {

		/// <summary>
		/// Shared by the three voice cases in onLoaded; it holds only the last random pick and
		/// carries no meaning between events.
		/// </summary>
		private static int randomIndex;

		/// <summary>
		/// Set by onEntityLoaded to the entity whose default name is "herobase". When it is
		/// non-null, onLoaded plays the selector highlight over it.
		/// </summary>
		public EntityBase myWorkerBase;
		
		/// <summary>
		/// Together with currentCountCompletedTasks, this detects newly completed tasks between
		/// TriggerEvents. Both are static, so their values are shared across instances.
		/// </summary>
		private static uint previousCountCompletedTasks = 0;
		private static uint currentCountCompletedTasks = 0;

		/// <summary>
		/// Filled by _unSerializeImpl. The title and description get localisation-style
		/// placeholders when the level data leaves them empty.
		/// </summary>
		private string myLevelWindowTitle;
		private string myLevelWindowDescription;
		private string myLevelWindowIcon;
		
		private static readonly Str str_DataWindows_LevelStartWindow = Str.create("Data/Windows/LevelStartWindow");
		private static readonly Str str_effectsphere1rotate = Str.create("effectsphere1rotate");
		
		/// <summary>
		/// The four bird holders are static. Each one is set up once on the first non-editor load,
		/// is activated on every load and is deactivated by the destroy handler, so later loads
		/// reuse the same instances.
		/// </summary>
		private static BirdsHolder myGullHolder;
		private static BirdsHolder myEagleHolder;
		private static BirdsHolder myGreenBirdHolder;
		private static BirdsHolder myYellowBirdHolder;
		
		/// <summary>
		/// False while the click-to-continue prompt is waiting. The gameplay-pause listener sets it
		/// to true so that "gameplay:started" is fired once per prompt.
		/// </summary>
		private static bool myStartGameplay = false;

		private static IListenerHolder myGameplayPauseEventListenerHolder;
		/// <summary>
		/// The single fog screen covering the level-start window. addFog creates it and removeFog
		/// destroys it and clears the reference.
		/// </summary>
		private static BaseObject fogScreen = null;

		/// <summary>
		/// Booster properties sorted by ascending timeToEnable. A booster's 1-based position in
		/// this list is its button index.
		/// </summary>
		private List<BoosterTimePair> myBoosterNamesAndTimes = new List<BoosterTimePair>();
		private static readonly Str strHerobase = Str.create("herobase");
		/// <summary>
		/// Lazily loads the tutorial config into a static field, so the file is read once and the
		/// same serializer is returned on every later call and to every instance.
		/// </summary>
		private JsonSerializer getEasterEggItemJsonTutorial() {
			if( myEasterEggItemJsonTutorial == null ) {
				myEasterEggItemJsonTutorial = JsonSerializer.createFromTextFile( Str.create( "Config/easterEggItemJsonTutorial" ), true );
			}
			return myEasterEggItemJsonTutorial;
		}

		/// <summary>
		/// The grid sizes are ignored; the structure is prepared with a null argument.
		/// </summary>
		public override void prepareForEditor(int xSize, int ySize) {
			prepareStructure( null );
		}

		public string getLevelWindowTitle() {
			return myLevelWindowTitle; 
		}

		public string getLevelWindowDescription() {
			return myLevelWindowDescription; 
		}

		public string getLevelWindowIcon() {
			return myLevelWindowIcon; 
		}

		/// <summary>
		/// In newbie gameplay mode the three-star time is extended by
		/// AppConfig.NewbieMode3StarsExtraTime. Every other mode uses the base time unchanged.
		/// </summary>
		public override float getLevel3StarsTime() {
			if (GameContext.GetCurrentGameplayMode() == EgyptStrings.str_newbie) {
				return base.getLevel3StarsTime() + AppConfig.NewbieMode3StarsExtraTime;
			} else {
				return base.getLevel3StarsTime();
			}
		}
		
		/// <summary>
		/// Only non-empty window fields are written. After a load, though, the title and
		/// description are never empty, because the generated placeholders fill them, so a save
		/// writes those placeholders back out.
		/// </summary>
		public override void serialize(JsonSerializer serializer) {
			if (!string.IsNullOrEmpty (myLevelWindowTitle))
				serializer.add ("levelWindowTitle", myLevelWindowTitle);
			if (!string.IsNullOrEmpty(myLevelWindowDescription))
				serializer.add ("levelWindowDescription", myLevelWindowDescription);
			if (!string.IsNullOrEmpty(myLevelWindowIcon))
				serializer.add ("levelWindowIcon", myLevelWindowIcon);
			base.serialize (serializer);
		}

		override protected void _unSerializeImpl( JsonSerializer serializer, bool callOnCreate ) {
			// The base data is read first, because getLevelNum() is used below to build the
			// fallback keys.
			base._unSerializeImpl( serializer, callOnCreate );
			myLevelWindowTitle = serializer.getString( "levelWindowTitle", string.Empty );
			if (string.IsNullOrEmpty(myLevelWindowTitle)) 
				myLevelWindowTitle = "%levelWindowTitle" + getLevelNum () + "%";
			myLevelWindowDescription = serializer.getString ("levelWindowDescription", string.Empty);
			if (string.IsNullOrEmpty(myLevelWindowDescription))
				myLevelWindowDescription = "%levelWindowDescription"+ getLevelNum() + "%";
			// The icon has no fallback and may stay empty.
			myLevelWindowIcon = serializer.getString ("levelWindowIcon", string.Empty);
		}

		protected override void onEntityLoaded(int layer, EntityBase entity) {
			base.onEntityLoaded(layer, entity);
			
			EntityNameIndex handleDescriptor = entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
			// Entities loaded while an editor is running are ignored, so only a level load outside
			// an editor can set myWorkerBase.
			if( GameContext.IsEditorRunning() ) return;
			// Each matching entity overwrites the field, so if several carry this default name,
			// the last one loaded wins.
			if ( handleDescriptor.DefaultName == strHerobase ) {
				myWorkerBase = entity;
			}
		}

		private static void addFog() {
			fogScreen = GameContext.Windows.createFogScreen(ni.ui.WindowType.System);
			fogScreen.name = "fog: levelLoaded";
		}
		
		private static void removeFog() {
			if (fogScreen != null) {
				fogScreen.destroy();
				fogScreen = null;
			}
		}

		private IListenerHolder myPauseWindowListener;

		public override void onLoaded() {
			
			// The four speed coefficients are reset to 1 on every load, before the base load runs.
			myWorkerRunSpeedCoeff = 1f;
			myWorkerJobSpeedCoeff = 1f;
			myCharacterRunSpeedCoeff = 1f;
			myCharacterJobSpeedCoeff = 1f;

			base.onLoaded();

			// On a load in an editor, the birds, intro dialog, listeners and booster list below are
			// all skipped.
			if( GameContext.IsEditorRunning() ) return;
			
			// setup is called only the first time; the last three arguments differ per bird type.
			// Each holder is placed at its own depth below the grid layer's z: 94, 93, 92 and 91.
			if (myEagleHolder == null) {
				myEagleHolder = new BirdsHolder();
				myEagleHolder.setup (Str.create ("eagle"), SystemStrings.str_run0, getGridLayer().transform.position.z - 94f, 30000, 60000, 0.025f, 1.0f, 1.2f);
			}
			myEagleHolder.activate ();
			if (myGullHolder == null) {
				myGullHolder = new BirdsHolder();
				myGullHolder.setup (Str.create ("gull"), SystemStrings.str_run0, getGridLayer().transform.position.z - 93f, 40000, 60000, 0.025f, 0.5f, 0.8f);
			}
			myGullHolder.activate ();
			if (myGreenBirdHolder == null) {
				myGreenBirdHolder = new BirdsHolder();
				myGreenBirdHolder.setup (Str.create ("bird3"), SystemStrings.str_run0, getGridLayer().transform.position.z - 92f, 20000, 60000, 0.025f, 0.5f, 1.0f);
			}
			myGreenBirdHolder.activate ();
			if (myYellowBirdHolder == null) {
				myYellowBirdHolder = new BirdsHolder();
				myYellowBirdHolder.setup (Str.create ("bird5"), SystemStrings.str_run0, getGridLayer().transform.position.z - 91f, 25000, 60000, 0.025f, 0.5f, 1.0f);
			}
			myYellowBirdHolder.activate ();

			// The intro sequence runs only when the level has no foreword comics. It disables
			// tutorial scripts and darkens all objects, and both stay in effect until the
			// level-start window begins to hide.
			if (getForewordComics () == null) {
				ManuscriptEngine.enableScriptsForType (SystemStrings.str_tutorial, false);

				darkenAllObjects.execute( null, UnityEngine.Time.deltaTime );

				TutorialManager.openFogScreen();
				
				// Captured by the pause listener below. It remembers whether the tutorial fog was
				// open when the pause window opened, so closing the pause window reopens the fog
				// only in that case.
				bool wasTutorialFogScreen = true;
				
				myPauseWindowListener = GameContext.Events.registerListener<ni.ui.PauseWindowEvent>(evt => {
					// While the pause window is open, a start-dialog job that has not finished yet
					// is cancelled, and the tutorial fog is closed so it does not sit over the
					// pause window.
					if (evt.isOpen) {
						if (myStartDialogJob != null && !myStartDialogJob.IsFinished) {
							GameContext.PrimaryTicker.Cancel(myStartDialogJob);
						}
						wasTutorialFogScreen = TutorialManager.isFogScreenOpened();
						if (wasTutorialFogScreen) {
							TutorialManager.closeFogScreen();
						}
					} else {
						if (myStartDialogJob != null && myStartDialogJob.IsFinished) {
							GameContext.PrimaryTicker.Resume(myStartDialogJob);
						}
						if (wasTutorialFogScreen && !TutorialManager.isFogScreenOpened()) {
							TutorialManager.openFogScreen();
						}
					}
				});
                myStartDialog = getDialog("startDialog");
                // After a delay of 1200, the job cancels itself and clears its field. With a start
                // dialog it hands over to the boot manager, which calls onStartDialogCompleted.
                // Without one it drops the pause listener, closes the fog and shows the
                // level-start window straight away.
                myStartDialogJob = GameContext.PrimaryTicker.Add(1200, delegate() {
					GameContext.PrimaryTicker.Cancel(myStartDialogJob);
					myStartDialogJob = null;
					if (myStartDialog != null) {
						GameContext.BootManager().processDialog(myStartDialog, onStartDialogCompleted);
					} else {
						if (myPauseWindowListener != null) {
							myPauseWindowListener.unlisten();
						}
						TutorialManager.closeFogScreen();
						showLevelStartWindow();
					}
				}, "DialogStarterJob");
			}
			listenEvents<ni.game.gameresources.events.ResourceProducedEvent>(evt => {
				// Each produced resource adds its amount to the game-logic variable with the same
				// name. Resources that have no such variable are ignored.
				CalcVarBase resourceProgress = GameContext.GameLogic.tryGetVariable (evt.RESOURCE_NAME);
				if (resourceProgress != null) {	
					resourceProgress.inc (evt.AMOUNT);
				}
			});
			
			// The tutorial config script is added to myScripts before the loop below, so it also
			// gets the tutorial after-command hook if its type is tutorial.
			Manuscript tutorialManuscript = ManuscriptEngine.loadScript (getEasterEggItemJsonTutorial ());
			if( tutorialManuscript != null ) {
				myScripts.Add( tutorialManuscript );
			}
			
			for (int i = 0; i < myScripts.Count; i++) {
				Manuscript script = myScripts[i];
				// Only scripts typed as tutorial get the hook that lets the hint checkbox skip to
				// the end of the tutorial.
				if (script.getType () == SystemStrings.str_tutorial) {
					script.addAfterCommandExecuteDelegate (afterTutorialCommandExecuteHolder);
				}
			}

			// Shared static objects are deactivated, hidden or removed from the tween manager
			// rather than destroyed, so the next load can reuse them. The start dialog belongs to
			// this instance and is destroyed. The onHide delegate is removed so showStartLevelText
			// does not run when the window is force-hidden.
			addDestroyHandler(() => {
				myEagleHolder.deactivate ();
				myGullHolder.deactivate ();
				myGreenBirdHolder.deactivate ();
				myYellowBirdHolder.deactivate ();
				if (myStartLevelText != null)
					myStartLevelText.setActive(false);

				TweenManager.Remove(myStartLevelTextTransformTween);
				TweenManager.Remove(myStartLevelTextBlinkingTween);

				if (myAddLabelActionEventListenerHolder != null) {
					myAddLabelActionEventListenerHolder.unlisten ();
					myAddLabelActionEventListenerHolder = null;
				}
				
				if (myBoosterRemoveBlockersListenerHolder != null) {
					myBoosterRemoveBlockersListenerHolder.unlisten ();
					myBoosterRemoveBlockersListenerHolder = null;
				}
				
				if (myBoosterUpgradeProductionListenerHolder != null) {
					myBoosterUpgradeProductionListenerHolder.unlisten ();
					myBoosterUpgradeProductionListenerHolder = null;
				}
				
				TweenManager.Remove(myLevelStartWindowTween);
				if (myLevelStartWindow != null) { 
					myLevelStartWindow.removeOnHideDelegate(showStartLevelText);
					myLevelStartWindow.hideNow();
				}

				GameContext.PrimaryTicker.Cancel(myStartDialogJob);
				myStartDialogJob = null;
				if (myStartDialog != null) {
					myStartDialog.destroy();
				}
				if (myGameplayPauseEventListenerHolder != null) {
					myGameplayPauseEventListenerHolder.unlisten();
					myGameplayPauseEventListenerHolder = null;
				}
				removeSpecialSelector ();
			});

            // The current value of the worker variable, truncated to int, is the starting number
            // of workers registered for the worker role.
            CalcVarBase workerCount = GameContext.GameLogic.getVariable(SystemStrings.str_worker);
			// Each worker the role factory creates is built from AppConfig.WorkerMaName with the
			// run0 sequence, gets the runToWork behaviour tree as its brain, and is left looping
			// on run0.
			GameContext.ObjectDescriptors.registerRoleFabric(SystemStrings.str_worker, new GameObjectDescriptorManager.EntityFabric(() => {
				Entity result = new MeshAnimatorSerializer(AppConfig.WorkerMaName, SystemStrings.str_run0).createEntity(null);

				UnitsManager.insertBrain(result, ni.ai.b3.AIEngine.getBTree( SystemStrings.str_runToWork ) );
				
				MeshAnimationState graph = result.GetComponent<MeshAnimationState>( MeshAnimationState.TypeIndex );
				ni.animation.mesh.MeshAnimator animator = graph.meshAnimator;
				animator.setSequence( SystemStrings.str_run0, false );
				
				return result;
			}));
            UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, (int) workerCount.getValue());
			
			// Each booster start or finish is re-announced as an ActionEvent named "boosterstart:"
			// or "boosterfinish:" plus the booster name, and then handled locally.
			listenEvents<ni.game.gameresources.events.BoosterEvent>(evt => {
				if (evt.isStarted) {
					GameContext.Events.fireEvent<ni.game.gameresources.events.ActionEvent>(
						new ni.game.gameresources.events.ActionEvent("boosterstart:" + evt.boosterName.String));
					onStartBooster(evt.boosterName);
				} else {
					GameContext.Events.fireEvent<ni.game.gameresources.events.ActionEvent>(
						new ni.game.gameresources.events.ActionEvent("boosterfinish:" + evt.boosterName.String));
					onFinishBooster(evt.boosterName);
				}
			});
			
			listenEvents<ni.game.logic.TriggerCompletedEvent>(evt => {
				// When the "gin" trigger completes, every pooled entity that has all four listed
				// components and is named ginWater is tinted.
				if (evt.TRIGGER_ACTION == "gin") {
					EntityList ginWater = GameContext.ParticlePool.GetEntities(GameContext.ParticlePool.GetAspect( new System.Type[] { typeof( EntityNameIndex ), typeof( MeshAnimationState ), typeof( TextHolder ), typeof( TweenComponent ) } ).copy());
					for (int i = 0; i < ginWater.GetCount(); i++) {
						Entity ginWaterEntity = ginWater.GetAt(i).getEntity();
						EntityNameIndex gDescr = ginWaterEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
						if (gDescr.Name == EgyptStrings.str_ginWater) {
							// The entity's text holds four integer HSBA components, parsed as a
							// Vector4. Each component is truncated to int and converted into the
							// shader range before the lerp.
							string rect = ginWaterEntity.GetComponent<TextHolder>( TextHolder.TypeIndex ).text;
							UnityEngine.Vector4 rect2 = ni.utils.str.StringUtils.stringToVector4 (rect);
							float u1 = HsbaConverter.convertHue( ( int ) rect2.x );
							float v1 = HsbaConverter.convertSaturation( ( int ) rect2.y );
							float u2 = HsbaConverter.convertLightness( ( int ) rect2.z );
							float v2 = HsbaConverter.convertAlpha( ( int ) rect2.w );
							TransformComponent useColliderIn = ginWaterEntity.GetComponent<TransformComponent>( TransformComponent.TypeIndex );
							// The tint is lerped from 0 to 1 with duration 3. The tween is run by
							// the tween manager and also stored on the entity under the ginWater
							// key.
							Tween start = EffectFactory.HsbaLerpEffect( useColliderIn.getBaseObject().rendererHolder, true, new UnityEngine.Vector4( u1, v1, u2, v2 ), 0, 1, 3, null );
							TweenManager.Add(start);
							TweenComponent colliderGrid = ginWaterEntity.GetComponent<TweenComponent>( TweenComponent.TypeIndex );
							colliderGrid.addTween( EgyptStrings.str_ginWater, start );
						}
					}
				}
			});

			List<ni.utils.calc.Variable> variables = getProperties();
			for (int i = 0; i < variables.Count; i ++) {
				Str boosterName = variables[i].getName();
				object count = getPropertyValue(boosterName);
				// Only properties whose name contains "booster." and whose value is non-null
				// become button entries. The value is unboxed as a long, so any other boxed type
				// throws InvalidCastException.
				if (boosterName.String.Contains("booster.") && count != null) {
					BoosterTimePair boosterNAT;
					boosterNAT = new BoosterTimePair();

					boosterNAT.boosterName = boosterName;
					boosterNAT.timeToEnable = (long) count;

					// The loop runs one step past the last element so that appending is handled in
					// the same loop. Example: with times [10, 30], a new 20 is inserted at index
					// 1, giving [10, 20, 30]. A new 30 is not smaller than the existing 30, so it
					// is appended after it, which keeps equal times in property order.
					for (int j = 0; j <= myBoosterNamesAndTimes.Count; j ++) {
						//inserting by time increasing (to maintain button order)
						if (j == myBoosterNamesAndTimes.Count) {
							myBoosterNamesAndTimes.Add(boosterNAT);
							break;
						} else {
							if (boosterNAT.timeToEnable < myBoosterNamesAndTimes[j].timeToEnable) {
								myBoosterNamesAndTimes.Insert(j, boosterNAT);
								break;
							}
						}
					}
				}
			}
			if (myWorkerBase != null) {
				// Half a second of secondary-ticker delay after load, the selector highlight is
				// placed over the hero base and played once.
				GameContext.SecondaryTicker.Add( 500, delegate() {
					addSpecialSelector(myWorkerBase);

					if (mySpecialSelectorTween == null) {
						// The sequence, built once and kept, fades the selector in over 1, holds
						// for 2, fades it out over 1, and then removes the selector. Reset replays
						// it from the start each time it is added.
						mySpecialSelectorTween = new TweenSequence(new Tween[] {EffectFactory.AlphaEffect(mySpecialSelector.rendererHolder, true, 0, 1, 1, EaseFunctions.EaseIn), 
							new DelayTween(2, 0), EffectFactory.AlphaEffect(mySpecialSelector.rendererHolder, true, 1, 0, 1, EaseFunctions.EaseOut)}, true);
						mySpecialSelectorTween.SetOnComplete(delegate() {
							removeSpecialSelector();
						});
					}
					mySpecialSelectorTween.Reset();
					TweenManager.Add(mySpecialSelectorTween);
				}, "workbase blinking");
			}

			this.listenEvents<ni.game.logic.workqueue.CantDoActionsEvent>(evt => {
				GameContext.SceneRouter.playSound("path_blocked", false);
			});

			this.listenEvents<ni.game.logic.TriggerEvent>(evt => {
				// The completed tasks are recounted from scratch on every TriggerEvent.
				currentCountCompletedTasks = 0;
				for (int i = 0; i < this.getTasksCount (); i ++) {
					if( this.getTask( i ).isComplete() ) {
						currentCountCompletedTasks ++;
					}
				}
				// Only an increase counts as new completions. Example: previous 2, current 3 makes
				// the architect dance and plays the sound; an equal or lower count does nothing
				// except update the stored value.
				if (currentCountCompletedTasks > previousCountCompletedTasks) {
					//some tasks are recently completed
					architectStartDance();
					GameContext.SceneRouter.playSound("task_completed", false);
				}
                previousCountCompletedTasks = currentCountCompletedTasks;
            });
			
			this.listenEvents<ni.game.logic.workqueue.CheckMarkEvent>(evt => {
				if (evt.isAdded){
					GameContext.SceneRouter.playSound("queue_add", false);
				}
				
				if (evt.isCanceled){
					GameContext.SceneRouter.playSound("queue_remove", false);
				}
			});
			
			listenEvents<VoiceEvent>(evt => {
				switch (evt.A.String) {
					case "architect":
						// The same voice logic is used for each of the three roles. A random pick
						// above 0 plays the role's numbered voice clip, and 0 or less plays
						// nothing.
						randomIndex = ni.utils.math.NIMathUtils.randomNormal (0, 3);
						if (randomIndex > 0) {
							GameContext.SceneRouter.playSound ("architect_voice_" + randomIndex, false);
						}
						break;
					case "sculptor":
						randomIndex = ni.utils.math.NIMathUtils.randomNormal (0, 3);
						if (randomIndex > 0) {
							GameContext.SceneRouter.playSound ("sculptor_voice_" + randomIndex, false);
						}
						break;
					case "guardsman":
						randomIndex = ni.utils.math.NIMathUtils.randomNormal (0, 3);
						if (randomIndex > 0) {
							GameContext.SceneRouter.playSound ("guardsman_voice_" + randomIndex, false);
						}
						break;
				}
			});
		}

		private void architectStartDance() {
			// Only the first entity with the architect role dances.
			List<Entity> architects = GameContext.ObjectDescriptors.getEntitiesWithRole(EgyptStrings.str_architect);
			if (architects.Count > 0) {
				Entity architect = architects[0];
				MeshAnimationState mac = architect.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
				// The dance starts only if the architect's work data has a parked entry and it is
				// not already on the dance sequence. The end hook then returns it to idle0, so
				// repeated triggers during a dance do not restart it.
				if (architect.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId).data.Get(SystemStrings.str_worker_parked) != null && mac.meshAnimator.getCurrentSequenceName(false) != EgyptStrings.str_idle4dance) {
					mac.meshAnimator.setSequence(EgyptStrings.str_idle4dance, true);
					mac.meshAnimator.setEndAnimationHook(delegate() {
						mac.meshAnimator.setSequence(SystemStrings.str_idle0, false);
					});
				}
			}
		}

		/// <summary>
		/// The boot manager calls this when the start dialog ends. The window opens only if the
		/// dialog reports it finished.
		/// </summary>
		private void onStartDialogCompleted() {
			if (myPauseWindowListener != null) {
				myPauseWindowListener.unlisten();
			}
			
			GameContext.PrimaryTicker.Cancel(myStartDialogJob);
			myStartDialogJob = null;
			TutorialManager.closeFogScreen();

			if (myStartDialog != null && myStartDialog.myIsFinished) {
				showLevelStartWindow();
			}
		}

		/// <summary>
		/// Registered as the level-start window's onHide delegate. It removes the fog added by
		/// showLevelStartWindow and brings up the click-to-continue prompt.
		/// </summary>
		private void showStartLevelText() {
			removeFog();
			
			// The prompt text and its background are built once and kept in static fields. The
			// destroy handler stops its tweens if the text object is destroyed.
			if (myStartLevelText == null) {
				myStartLevelText = BaseObject.createObject<TextObjectTMP>(null, true);
				myStartLevelText.name = "ClickToStartText";
				PositionUtils.SetLocalPositionZ(myStartLevelText.getRectTransform(), 1f);
				myStartLevelText.setAlignment("Center");
                myStartLevelText.setFontStyle(Str.create("BrushtypeSemiboldNormalYellow44_OutlineDarkRed"));
                myStartLevelText.setText("%click_to_continue%");
                GameContext.AddRootChild( myStartLevelText );
                myStartLevelText.transform.localPosition = new UnityEngine.Vector3( 0f, -2.6f, 310f );
                myStartLevelText.addDestroyHandler(delegate() {
                    if (myStartLevelTextTransformTween != null) {
                        myStartLevelTextTransformTween.destroy(false);
                    }
                    if (myStartLevelTextBlinkingTween != null) {
                        myStartLevelTextBlinkingTween.destroy(false);
                    }
                });
				var myStartLevelTextBackground = BaseObject.createObject<ni.game.based.MeshAnimatorObject>(null, true);
				myStartLevelTextBackground.setMesh(Str.create("messagebg2"));
				myStartLevelTextBackground.name = "StartLevelTextBackground";
				myStartLevelText.addChild(myStartLevelTextBackground, new UnityEngine.Vector3 (), false);
				myStartLevelTextBackground.transform.localPosition = new UnityEngine.Vector3 (0, 0, 0.01f);

				UnityEngine.Vector3 boundSize;
				// The background is scaled to the text width plus 0.5, using the same factor on x
				// and y. Example: with a text width of 3.5 and a background bounds width of 2, the
				// scale is 4 / 2 = 2.
				float newWidth = myStartLevelText.getTextWidth() + 0.5f;
				boundSize = myStartLevelTextBackground.getBoundsSize();
				float scaleX = newWidth / boundSize.x;
				myStartLevelTextBackground.transform.localScale = new UnityEngine.Vector3 (scaleX, scaleX, 1f);
			}
			if (myStartLevelTextTransformTween == null)
				myStartLevelTextTransformTween = EffectFactory.StretchEffect(myStartLevelText.transform, false, 1, 1.2f, 1); 
			if (myStartLevelTextBlinkingTween == null)
				myStartLevelTextBlinkingTween = EffectFactory.TextColorEffect(myStartLevelText, false, 1, null);
            
            // The prompt and its stretch and colour tweens are shown only when the boot manager is
            // waiting for a first click, and then gameplay is marked as not started.
            if (((EgyptBootManager) GameContext.BootManager()).myWaitForFirstClick) {
	            myStartLevelText.setActive(true);
            
	            TweenManager.Add(myStartLevelTextTransformTween);
	            TweenManager.Add(myStartLevelTextBlinkingTween);
	            
	            myStartGameplay = false;
            }
            
            // The gameplay-pause listener is registered once and kept in a static holder until the
            // destroy handler clears it.
            if (myGameplayPauseEventListenerHolder == null) {
                myGameplayPauseEventListenerHolder = GameContext.Events.registerListener<GameplayPauseEvent>(delegate(GameplayPauseEvent evt) {
                    // Ignored while the click blocker is active or once gameplay has started.
                    // Otherwise the prompt is hidden, its tweens stop and "gameplay:started" is
                    // fired.
                    if( !ClickBlocker.isActive() && !myStartGameplay ) {
                        myStartLevelText.setActive(false);
                        TweenManager.Remove(myStartLevelTextTransformTween);
                        TweenManager.Remove(myStartLevelTextBlinkingTween);

                        myStartGameplay = true;
                        GameContext.Events.fireEvent<ni.game.gameresources.events.ActionEvent>(new ni.game.gameresources.events.ActionEvent("gameplay:started"));
                    }
                });
            }
		}

		private IListenerHolder myAddLabelActionEventListenerHolder;
		private IListenerHolder myBoosterRemoveBlockersListenerHolder;
		private IListenerHolder myBoosterUpgradeProductionListenerHolder;

		private static TextObjectTMP myStartLevelText;
		private static Tween myStartLevelTextTransformTween;
		private static Tween myStartLevelTextBlinkingTween;
		
		/// <summary>
		/// Shared across instances. It is created, hidden and fitted with its before-hide delegate
		/// and tween only once.
		/// </summary>
		public static LevelStartWindow myLevelStartWindow;
		private static Tween myLevelStartWindowTween;

		private void showLevelStartWindow() {
			if (myLevelStartWindow == null) {
				myLevelStartWindow = GameContext.Windows.openWindow<LevelStartWindow>(str_DataWindows_LevelStartWindow, ni.ui.WindowType.System);
				GameContext.AddRootChild(myLevelStartWindow);

				myLevelStartWindow.hideNow();
				// When the window begins to hide, the darkening from onLoaded is removed and
				// tutorial scripts go back to the state recorded by the options window.
				myLevelStartWindow.addOnBeforeHideDelegate(delegate() {
					removeDarkenAllObjects.execute(null, UnityEngine.Time.deltaTime);
					ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, ni.ui.OptionsWindow.lastTutorialScriptsState);
				});
				myLevelStartWindowTween = EffectFactory.ScaleWorldEffect( myLevelStartWindow );
			}
			// The onHide delegate is added on each call to this method; the destroy handler
			// removes it.
			myLevelStartWindow.addOnHideDelegate(showStartLevelText);
			myLevelStartWindow.initialize();
			
			// The fog goes up before the window is shown and stays until showStartLevelText runs
			// on hide.
			addFog();
			
			myLevelStartWindow.showNow();

            GameContext.SceneRouter.playSound("task_completed", false);

			// The darkening is lifted from the window itself so it stays readable over the
			// darkened scene.
			LogicHelper.removeDarkenFromWindow(myLevelStartWindow);
			
			// The tween is rewound so the scale effect replays each time the window is shown.
			myLevelStartWindowTween.Reset();
			TweenManager.Add(myLevelStartWindowTween);
		}

		/// <summary>
		/// The type given to a tutorial script while the hint checkbox is off, so it no longer
		/// matches the tutorial type.
		/// </summary>
		public static readonly Str str_tutorial_ = Str.create( "tutorial_" );
		
		private static readonly ni.manuscript.expressions.functions.DarkenAllObjects darkenAllObjects = new ni.manuscript.expressions.functions.DarkenAllObjects();
		private static readonly ni.manuscript.expressions.functions.RemoveDarkenAllObjects removeDarkenAllObjects = new ni.manuscript.expressions.functions.RemoveDarkenAllObjects();

		private ni.game.briefings.Dialog myStartDialog;
		/// <summary>
		/// Indexed by button index, which is 1-based, so slot 0 is not used and the array has one
		/// more slot than there are boosters.
		/// </summary>
		private Job[] myBoosterEndJobs = new Job[AppConfig.BoostersCount + 1];
		private readonly Dictionary<Str, IListenerHolder> myBoosterClickListeners = new Dictionary<Str, IListenerHolder>();
		private readonly Dictionary<Str, Job> myBoosterClickJobs = new Dictionary<Str, Job>();
		private static JsonSerializer myEasterEggItemJsonTutorial;
		private Job myStartDialogJob;
		private List<Entity> myBoosterUpgradeEntitiesList;

		/// <summary>
		/// Any running highlight tween is removed first so a fresh highlight starts clean. The
		/// selector mesh is created once, static and shared, and is reparented to the grid layer on
		/// each call.
		/// </summary>
		public void addSpecialSelector(EntityBase targetEntity) {
			TweenManager.Remove(mySpecialSelectorTween);

			if (mySpecialSelector == null) {
				mySpecialSelector = (ni.animation.mesh.MeshAnimator) ni.animation.AnimatorRegistry.createFromResource(str_effectsphere1rotate, true, false);
				mySpecialSelector.setSequence(SystemStrings.str_idle0, false);
				mySpecialSelector.transform.localScale = new UnityEngine.Vector3(1.1f, 0.55f, 1f);
                mySpecialSelector.addDestroyHandler(delegate() {
                    if (mySpecialSelectorTween != null) {
                        mySpecialSelectorTween.destroy(false);
                    }
                });
			}

			StopHandlerComponent highlightingSelector = mySpecialSelector.getEntity().GetComponent<StopHandlerComponent>( StopHandlerComponent.TypeId );
			highlightingSelector.Play();
			getGridLayer().addChild( mySpecialSelector, new UnityEngine.Vector3(), false );

			TransformComponent vec4 = targetEntity.GetComponent<TransformComponent>( TransformComponent.TypeIndex );
			// A z stored on the target's blackboard is used as the world z. Without one, the
			// selector sits 0.1 above the target's z in local space.
			object z = EntityUtils.getObjectFromBlackboard(targetEntity, SystemStrings.str_lastSelectorZ);
			if (z != null) {
				mySpecialSelector.transform.position = new UnityEngine.Vector3(vec4.x, vec4.y, (float)z);
			} else {
				mySpecialSelector.transform.localPosition = new UnityEngine.Vector3(vec4.x, vec4.y, vec4.z + 0.1f);
			}
			mySpecialSelector.rendererHolder.setAlpha(1);
			mySpecialSelector.setActive (true);
			// Click handling in the updaters list and the stop handler are switched on here and
			// switched off again by removeSpecialSelector.
			mySpecialSelector.getEntity().GetComponent<ClickComponent>( ClickComponent.TypeIndex ).runAtUpdatersList = true;

			highlightingSelector.isEnabled = true;
		}

		private static ni.animation.mesh.MeshAnimator mySpecialSelector;
		private Tween mySpecialSelectorTween;

		/// <summary>
		/// The selector is moved back under the root and hidden, not destroyed, so
		/// addSpecialSelector can reuse it.
		/// </summary>
		public void removeSpecialSelector() {
			TweenManager.Remove(mySpecialSelectorTween);

			if (mySpecialSelector != null) {
				GameContext.AddRootChild(mySpecialSelector);
				mySpecialSelector.getEntity().GetComponent<ClickComponent>( ClickComponent.TypeIndex ).runAtUpdatersList = false;
				mySpecialSelector.getEntity().GetComponent<StopHandlerComponent>( StopHandlerComponent.TypeId ).isEnabled = false;
				mySpecialSelector.setActive(false);
			}
		}

		/// <summary>
		/// Runs after each command of a tutorial script. It acts only when the hint checkbox state
		/// is false; an unset state counts as true.
		/// </summary>
		private void afterTutorialCommandExecuteHolder(Manuscript manuscript, ni.manuscript.expressions.IManuscriptExpression manuscriptExpression) {
			
			if( !GameContext.Stats.getBool( "CURRENT_HINT_CHECKBOX_STATE", true ) ) {
				// The script's type is changed first, so the call that follows, which is given the
				// tutorial type, no longer matches this script by type.
				manuscript.setType(str_tutorial_);
				ManuscriptEngine.enableScriptsForType( SystemStrings.str_tutorial, false );
                
				int endTutorialCommandFirstIndex = manuscript.getLibraryEndTutorialCommandFirstIndex();
				// If an end-tutorial section exists ahead, the current command is set to one
				// before it. Example: with the section at 12 and current command 5, it becomes 11.
				// Otherwise the script is ended.
				if( endTutorialCommandFirstIndex >= 0 && manuscript.getCurrentCommand() < endTutorialCommandFirstIndex ) {
					manuscript.setCurrentCommand(endTutorialCommandFirstIndex - 1);
				} else {
					manuscript.endOfScript();
				}
				
                // On completion the script gets its tutorial type back and the IsTutorialActive
                // variable is set to 0.
                manuscript.addCompletedListener( delegate() {
					manuscript.setType(SystemStrings.str_tutorial);
					GameContext.GameLogic.getVariable( SystemStrings.str_IsTutorialActive ).setValue( 0 );
				});
			}
		}
		
		private void onStartBooster( Str boosterName ) {
			switch( boosterName.String ) {
				case "booster.worker.add":
                    // The worker-add booster registers AppConfig.BoosterWorkerAdd extra workers
                    // and announces the new at-base count.
                    UnitWorkQueue.registerWorkersAmount( SystemStrings.str_worker, AppConfig.BoosterWorkerAdd );
                    GameContext.Events.fireEvent(new ni.game.logic.workqueue.WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker, UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
					break;
			}
			
			// An index of 0 means the booster has no entry in myBoosterNamesAndTimes, and then no
			// end job is scheduled.
			int buttonIndex = getBoosterButtonIndex( boosterName );
			if( buttonIndex > 0 ) {
				if( myBoosterEndJobs[buttonIndex] != null ) {
					GameContext.SecondaryTicker.Cancel( myBoosterEndJobs[buttonIndex] );
					myBoosterEndJobs[buttonIndex] = null;
				}
				
				int time = getBoosterTimeInMilliseconds( boosterName );
				if( time > 0 ) {
					myBoosterEndJobs[buttonIndex] = GameContext.SecondaryTicker.Add( time, delegate() {
						if( myBoosterEndJobs[buttonIndex] != null ) {
							GameContext.SecondaryTicker.Cancel( myBoosterEndJobs[buttonIndex] );
							myBoosterEndJobs[buttonIndex] = null;
						}

						GameContext.Events.fireEvent(new ni.game.gameresources.events.BoosterEvent(boosterName, false, true));
					}, "WaitForBoosterEndJob");
				}
			}
		}
		
		private void onFinishBooster( Str boosterName ) {
			switch( boosterName.String ) {
				case "booster.worker.add":
					// When the worker-add booster finishes, the worker role's registered amount is
					// reduced by 1 and the new at-base count is announced.
					UnitWorkQueue.unRegisterWorkersAmount(SystemStrings.str_worker, 1);
                    GameContext.Events.fireEvent(new ni.game.logic.workqueue.WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker, UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
					break;
			}
		}
		
		private void addClickListener(Str boosterName) {
			myBoosterClickListeners.Add(boosterName, GameContext.Events.registerListener<ni.ui.MouseClickEvent>(evt => {
				if (!myBoosterClickJobs.ContainsKey(boosterName)) {
					myBoosterClickJobs.Add(boosterName, GameContext.PrimaryTicker.Add(200, delegate() {
						GameContext.Events.fireEvent(new ni.game.gameresources.events.BoosterEvent(boosterName, false, false));
					}, "FireBoosterEventJob"));
				}
			}));
		}

		private void removeClickListener(Str boosterName) {
			if (myBoosterClickListeners.ContainsKey(boosterName)) {
				myBoosterClickListeners[boosterName].unlisten();
				myBoosterClickListeners.Remove(boosterName);
			}
			if (myBoosterClickJobs.ContainsKey(boosterName)) {
				GameContext.PrimaryTicker.Cancel(myBoosterClickJobs[boosterName]);
				myBoosterClickJobs.Remove(boosterName);
			}
		}

		public List<BoosterTimePair> getBoosterNamesAndTimes() {
			return myBoosterNamesAndTimes;
		}

		/// <summary>
		/// Returns the 1-based position in the time-sorted booster list, or 0 when the name is not
		/// there.
		/// </summary>
		public int getBoosterButtonIndex(Str boosterName) {
			for( int i = 0; i < myBoosterNamesAndTimes.Count; i ++ ) {
				if( myBoosterNamesAndTimes[i].boosterName == boosterName ) {
					return i + 1;
				}
			}
			
			return 0;
		}
		
		public int getBoosterTimeInMilliseconds( Str boosterName ) {
			return 0;
		}

		/// <summary>
		/// Function to update all buildings to their own upgraded graphic info (e.g. entities attached)
		/// </summary>
		public override bool upgradeAllBuildings() {
			// Becomes true if any entity below had its animation or objects changed.
			bool upgrade = false;
			for (int layer = 0; layer < AppConfig2.GetLayersNumber(); ++layer) {
				List<Entity> entities = getEntities( layer );
				for (int i = 0; i < entities.Count; i ++) {
					Entity entity = entities[i];
					MeshAnimationState graph = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
					ni.animation.mesh.MeshAnimator animator = graph.meshAnimator;
					ni.game.logic.GameObjectDescriptor gameObjectDescriptor = GameContext.ObjectDescriptors.getGameObjectDescriptor(entity);
					if (gameObjectDescriptor != null) {
						// A direct actor-work feature with a change-animator action makes the
						// entity's current animator play work2.
						ni.game.logic.features.ActorWorkFeature awf = (ni.game.logic.features.ActorWorkFeature) gameObjectDescriptor.getFeature(SystemStrings.str_actorWork); 
						if (awf != null) {
							ni.game.logic.actions.ActionBase ca = awf.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator);
							if (ca != null) {
								animator.setSequence(Str.create("work2"), false);
								upgrade = true;
							}
						}
						ni.game.logic.features.FeaturesMenuFeature ffm = (ni.game.logic.features.FeaturesMenuFeature) gameObjectDescriptor.getFeature(SystemStrings.str_featuresMenu);
						if (ffm != null) {
							FeatureList features = ffm.getFeaturesInMenu();
							ni.game.logic.features.ActorWorkFeature awf2 = null;
							for (int j = 0; j < features.GetCount(); j ++) {
								// Only the first menu feature whose runtime type is exactly
								// ActorWorkFeature is used; subclasses do not match.
								if (features.GetAt(j).GetType() == typeof(ni.game.logic.features.ActorWorkFeature)) {
									awf2 = (ni.game.logic.features.ActorWorkFeature) features.GetAt(j);
									break;
								}
							}
							if (awf2 != null) {
								ni.game.logic.actions.ActionBase ca = awf2.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator);
								if (ca != null) {
									animator.setSequence(Str.create("work2"), false);
									upgrade = true;
								}
				                // A create-object action hides the old animator and puts a new
				                // "forge" animator playing work2 at the same world position. The
				                // entity's RendererHolder2 is repointed to the new renderer, and
				                // the local animator is swapped so later steps see the new one.
				                ca = awf2.getActionBeforeWorkTargetByType(SystemStrings.str_createObject);
								if (ca != null) {
									UnityEngine.Vector3 pos = animator.transform.position;
									animator.setActive(false);
									animator = (ni.animation.mesh.MeshAnimator) ni.animation.AnimatorRegistry.createFromResource(Str.create("forge"), true, false);
									animator.setSequence(Str.create("work2"), false);
									animator.transform.position = pos;
									upgrade = true;
									RendererHolder2 vm = entity.GetComponent<RendererHolder2>( RendererHolder2.TypeIndex );
									vm.renderer = animator.rendererHolder;
								}
							}
						}
						// A spawn-character create action on the ownerspawn feature is run once
						// with an empty completion callback.
						ni.game.logic.features.FeatureBase spawn = gameObjectDescriptor.getFeature(SystemStrings.str_ownerspawn);
						if (spawn != null) {
							ni.game.logic.actions.CreateObjectAction ca = spawn.getActionByType(SystemStrings.str_createObject) as ni.game.logic.actions.CreateObjectAction;
							if (ca != null) {
								if (ca.getDot() == SystemStrings.str_spawn_character) {
									ca.process(spawn, entity, delegate() {
									});
									upgrade = true;
								}
							}
						}
						// The same variable is reused for the item-production feature, whose
						// create action runs only when it targets spawn_item.
						spawn = gameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
						if (spawn != null) {
							ni.game.logic.actions.CreateObjectAction ca = spawn.getActionByType(SystemStrings.str_createObject) as ni.game.logic.actions.CreateObjectAction;
							if (ca != null) {
								if (ca.getDot() == SystemStrings.str_spawn_item) {
									ca.process(spawn, entity, delegate() {
									});
									upgrade = true;
								}
							}
						}
					}
				}
			}
			return upgrade;
		}
	}
}
