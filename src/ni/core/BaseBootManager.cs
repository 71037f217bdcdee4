using Alignments;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;
using Effects;
using ni.animation;
using ni.camera;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.briefings;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.manuscript;
using ni.serialization;
using ni.ui;
using ni.utils.debug;
using ni.utils.str;
using ScreenEvents;
using Serialization.Values;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

using LogType = UnityEngine.LogType;

namespace ni.core
{
	public abstract class BaseBootManager : MonoBehaviour
	{
		public static int Frames = 0;
		private static float UpdateInterval = 1f;
		private static bool myMutexWasTested = false;
		public static bool LowFPSDetected = false;
		private static readonly Str PROFILE_ERROR = Str.create("%PROFILE_ERROR%");

		private App.Cheats.IGameSystem myLevelUnloadedPolicySystem;
		private Vector3 myRightTopPoint;
		private Vector3 myLeftBottomPoint;
		private float splashTimer = 0;
		private float splashTimer2 = 0;
		private float splashTimer3 = 0;
		private float splashTimer4 = 0;
		private float splashTimerMin = 0;
		private Dialog myCurrentDialog;
		private Comics myCurrentComics;
		private Mutex myMutex;
		public static float Fps = 0;

		private static float LastInterval;
		public static float FutureInterval;
        private static DebugStats myDebugStats;
        private static BuildVersionStats myBuildVersionStats;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool SetWindowText(IntPtr hwnd, String lpString);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(String className, String windowName);

		private BaseObject myLandingPlace;
		protected JobCallback myBriefingCompletedDelegate;
		private DataModel myDataModel;

		#region manage
        protected abstract Type getLevelType();
		#endregion

		private bool myCheckSplashes = true;

		// стартовое действие игры, которое выполняется 1 раз при запуске игры, не зависит от перезапуска сцен и не участвует в логике меню
        private void start()
        {
        	UnitWorkQueue.init();

			myRightTopPoint = CameraUtils.getRightTopPoint();
			myLeftBottomPoint = CameraUtils.getLeftBottomPoint();

			if (!myMutexWasTested)
			{
				bool b;
				myMutex = new Mutex(true, string.Concat(AppConfig2.GetSourceFolder(), Environment.UserName), out b);
				if (!b)
				{
					quit();
					return;
				}
			}
			myMutexWasTested = true;

			// 1 - event system
			GameObject eventSystem = new GameObject("EventSystem");
			eventSystem.transform.parent = transform;
			eventSystem.AddComponent<EventSystem>();
			eventSystem.AddComponent<StandaloneInputModule>();
			eventSystem.AddComponent<BaseInput>();

			// 2 - BootManager
			GameObject bootManager = new GameObject("BootManager");
			bootManager.transform.SetParent(transform);

			// 3 - my events
            #region events

			StartupEvent.AddListener(delegate (StartupEvent evt)
			{
				GameContext.CompanyName = GameContext.Platform.Localize(AppConfig2.GetCompanyName());
				GameContext.ProductName = GameContext.Platform.Localize(AppConfig2.GetProductName());
			});

			GameContext.Events.registerListener(delegate (LevelUnLoadedEvent evt)
			{
				AchieveManager.save("achieve");
				GameContext.Stats.Save(false);
				ManuscriptEngine.removeAll();
				TweenManager.destroyGameplayTweens();
				if (myCurrentDialog!=null)
				{
					myCurrentDialog.cancelJob();
					myCurrentDialog.destroy();
				}
			});

			reportSystemInfo();
			#endregion
        }

		#region windows managment
		public static void reportSystemInfo()
		{
		}

		public static void tryToChangePlayer(int playerIndex, Callback complete = null)
		{
			if (GameContext.Stats.GetProfileCount() == 0)
			{
				GameContext.PrimaryTicker.Add(100, delegate ()
				{
					GameContext.Windows.openWindowWithFog<CreatePlayerWindow>(AppConfig2.GetCreatePlayerWindowPath0(), WindowType.System, w => EffectFactory.FadeOutEffect(w.getEntity(), false));
				}, "OpenCreatePlayerWindowJob", false, 0);
			}
			else
			{
				try
				{
					GameContext.Stats.SetCurrentProfileIndex(playerIndex);

					if (complete != null)
					{
						complete();
					}
				}
				catch (App.Cheats.MissingComponentException)
				{
					GameContext.PrimaryTicker.Add(0, delegate ()
					{
						InfoWindow w = GameContext.Windows.openWindowWithFog<InfoWindow>(AppConfig2.GetInfoWindowPath(), WindowType.System, null);
						w.setInfoText(String.Format(GameContext.Platform.Localize(PROFILE_ERROR), GameContext.Stats.GetProfileName(playerIndex)));

						GameContext.Stats.RemoveProfileAt(playerIndex);
						w.setClosedDelegate(delegate ()
						{
							BaseBootManager.tryToChangePlayer(0);
						});
					}, "OpenCreatePlayerWindowJob", false, 0);
				}
			}
		}

		public static void quit()
		{
			if (!UnityEngine.Application.isEditor)
				Process.GetCurrentProcess().Kill();
		}

		public virtual void onSetupEnumerations()
		{
			
		}
		#endregion

		#region debug
		public static void setWindowTitle(string oldTitle, string newTitle)
		{
			#if !UNITY_EDITOR && !UNITY_ANDROID
			SetWindowText(FindWindow(null, oldTitle), newTitle);
			#endif
		}

		protected virtual void onStartBeginProcess()
		{

		}

        protected virtual void onStartEndProcess()
        {

        }
		#endregion

		private void Start()
		{
			myLandingPlace = BaseObject.createObject<BaseObject>(null, true);
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");

			start();
			onStartBeginProcess();

			GameContext.ParticlePool.Add(new ResourceSystem());
			GameContext.ParticlePool.Add(new TimeSystem());
			GameContext.ParticlePool.Add(new CameraSystem());
			GameContext.ParticlePool.Add(new InputSystem());

			myLevelUnloadedPolicySystem = GameContext.ParticlePool.Add(new LevelUnloadPolicySystem());
			TransformComponent.Initialize();
			ObjectSelector.loadRegistry();
			DotRegistry.LoadFromConfig();

			GameContext.ParticlePool.Add(new AnimationSystem());
			GameContext.ParticlePool.Add(new TriggerSystem());

			Frames = 0;
			LastInterval = Time.realtimeSinceStartup;
			FutureInterval = LastInterval + UpdateInterval;


			GameContext.BootManager(this);
			if (AppConfig2.IsDebugMode()) {
				showDebugStats (AppConfig2.IsShowFps());
				GameContext.SetLogging(DebugConfig.getBool("EnableLogs", false));
			}

			GameContext.FrameUpdater.SetFullScreen(Screen.fullScreen, false);		// Screen should be listener
			CameraUtils.setMainCameraSaturation(AppConfig2.GetMainCameraSaturation());
			GameContext.Platform.SetLocale(AppConfig2.GetLocale());

			string str = GameContext.Platform.Localize(AppConfig2.GetProductName());
			str += AppConfig2.IsCollectorsEdition() ? AppConfig2.GetCollectorsEditionPostfix() : AppConfig2.GetStandardEditionPostfix();
			setWindowTitle(Application.productName, str);

			GameContext.Levels.unloadAllScenes();
			ManuscriptEngine.loadEngineScripts();
			GameContext.Levels.createScene("MySplash");
			getGameDataModel();
			GameContext.RootObject(myLandingPlace);

			GameContext.Scheduler.Start();
			GameContext.AsyncScheduler.Start();

			GameContext.Events.registerListener<GameplayModeChangedEvent>(onSetGameplayModeHandler);
			GameContext.Events.registerListener<IntValueEvent>(onChangePlayerHandler);

			// Middle: APPLICATION SPECIFIC INITIALIZATION
			AnimatorRegistry.loadRegistry();

			// Highter: loading resources for animators (run as properties)
			AnimatorRegistry.loadObjectsData();

			// Highter: Create the first scene
			GameContext.Levels.setLevelObjectType(getLevelType());

            onStartEndProcess();
            GameContext.Events.registerListener<LevelLoadedEvent>(onLevelLoadedHandler);
			GameContext.Events.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedHandler);

            GameContext.SceneRouter.Begin();
        }

		protected virtual void onLevelLoadedHandler(LevelLoadedEvent anEvent)
		{
			GameContext.ResetLevelTime();
			if (!AppConfig2.IsDebugMode() && LogicHelper.isLevelWasCompleted(anEvent.levelObject.getLevelNum(), null))
			{
				ManuscriptEngine.removeScriptsByType(SystemStrings.str_tutorial);
			}
			else
			{
				ManuscriptEngine.addCompletedDelegateForScriptsByType(SystemStrings.str_tutorial, delegate ()
				{
					LogicHelper.setTutorialsPermissions();
				});
			}
		}

		protected virtual void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
		{
			myLevelUnloadedPolicySystem.update(0);
			GameContext.ObjectDescriptors.removeAllRoles();
		}

		protected virtual void onSetGameplayModeHandler(GameplayModeChangedEvent evt)
		{
		}

		protected virtual void onChangePlayerHandler(IntValueEvent evt)
		{
			LogicHelper.setTutorialsPermissions();
			if (GameContext.Stats.getBool("CUSTOM_CURSOR_CHECKBOX_STATE", true))
			{
				GameContext.Cursors.setCursor(0);
			}
			else
			{
				GameContext.Cursors.resetCursor();
			}
		}

		public void showDebugStats(bool isVisible)
		{
			if (isVisible)
			{
				myDebugStats = PositionUtils.GetOrAddComponent<DebugStats>(gameObject);
			}
			else if (myDebugStats != null)
			{
				BaseObject.destroy(myDebugStats, 0f);
			}
		}

		public bool isDebugStatsShown()
		{
			return myDebugStats != null;
		}

        public void toggleShowBuildVersionStats()
        {
            if (myBuildVersionStats != null)
            {
                BaseObject.destroy(myBuildVersionStats, 0f);
            }
            else
            {
                myBuildVersionStats = PositionUtils.GetOrAddComponent<BuildVersionStats>(gameObject);
            }
        }

		protected void started()
		{
			GameContext.Windows.registerWindowFabric( Str.create("Data/Windows/splash"), new SplashWindowFabric() );
			GameContext.Windows.registerWindowFabric(Str.create("Data/Windows/splash2"), new SplashWindowFabric());
			GameContext.Windows.registerWindowFabric(Str.create("Data/Windows/splash3"), new SplashWindowFabric());
			GameContext.Windows.registerWindowFabric(Str.create("Data/Windows/splash4"), new SplashWindowFabric());
			initSplash1();
		}

		public void replayLevel()
		{
			LevelObject levelObject = LevelObject.getLevelObject();
			if (levelObject != null)
			{
				var levelNumber = levelObject.getLevelNum();
				playLevel(levelNumber.ToString());
			}
		}

		public void playNextLevel()
		{
			LevelObject levelObject = LevelObject.getLevelObject();
			if (levelObject != null)
			{
				var levelNumber = levelObject.getLevelNum();
				levelNumber++;
				playLevel(levelNumber.ToString());
			}
		}

        public void playLevel(string levelNum)
        {
            while (levelNum.Length < 3)
            {
                levelNum = "0" + levelNum;
            }

            if (GameContext.IsEditorRunning() ||
                (AppConfig2.IsDebugMode() && !DebugConfig.getBool("ShowComicsAndDialogs", true)))
            {
                GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level" + levelNum), 0, true, false); 
            }    
            else
            {
                loadAndRunBriefing(false, 
                                   levelNum,
                                    delegate()
                                    {
                                        GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level" + levelNum), 0, true, false);
                                    });
            }
        }

		protected void loadAndRunBriefing(bool isFinal, string levelNum, JobCallback completed)
		{
            string briefingFilepath = "Data/Briefings/briefing" + levelNum;
            string fullResourcePath = "Common/Data/Briefings/briefing" + levelNum;
            
            if (Resources.Load(fullResourcePath) != null)    
			{
			    myBriefingCompletedDelegate = completed;
				GameContext.PrimaryTicker.Add(0, delegate ()
				{
				    GameContext.Levels.loadLevelAsync(Str.create(briefingFilepath), 0, true, false);
				}, "Load briefing : " + briefingFilepath, false, 0);
			}
			else
			{
				completed();
			}
		}

		public virtual void toggleShowUI()
		{
		}

		public virtual void toggleShowLevelBorder()
		{
		}

		public virtual void showUI(bool isShow)
		{
		}

		private void initSplash1()
		{
			if (AppConfig2.IsShowSplash1() && !Str.isNullOrEmpty(AppConfig2.GetSplashLevel()) )
			{
				if (Resources.Load("Common/splash1") != null)
				{
					GameContext.Levels.loadLevelOrWindow(AppConfig2.GetSplashLevel(), 0);
					splashTimer = AppConfig2.GetSplashTimeout();

					splashTimerMin = splashTimer * 0.9f;
				}
				else
				{
					initSplash2();
				}
			}
			else
			{
				initSplash2();
			}
		}

	   
		private void initSplash2()
		{
			splashTimer = 0;
			if (AppConfig2.IsShowSplash2() && !Str.isNullOrEmpty(AppConfig2.GetSplashLevel2()))
			{
				if (Resources.Load("Common/splash2") != null)
				{
					GameContext.Levels.loadLevelOrWindow(AppConfig2.GetSplashLevel2(), 0);
					splashTimer2 = AppConfig2.GetSplashTimeout();

					splashTimerMin = splashTimer2 * 0.9f;
				}
				else
				{
					initSplash3();
				}
			}
			else
			{
				initSplash3();
			}
		}

		private void initSplash3()
		{
			splashTimer2 = 0;
			if (AppConfig2.IsShowSplash3() && !Str.isNullOrEmpty(AppConfig2.GetSplashLevel3()))
			{
				if (Resources.Load("Common/splash3") != null)
				{
					GameContext.Levels.loadLevelOrWindow(AppConfig2.GetSplashLevel3(), 0);
					splashTimer3 = AppConfig2.GetSplashTimeout();

					splashTimerMin = splashTimer3 * 0.9f;
				}
				else
				{
					initSplash4();
				}
			}
			else
			{
				initSplash4();
			}
		}

		private void initSplash4()
		{
			splashTimer3 = 0;
			if (AppConfig2.IsShowSplash4() && !Str.isNullOrEmpty(AppConfig2.GetSplashLevel4()))
			{
				if (Resources.Load("Common/splash4") != null)
				{
					GameContext.Levels.loadLevelOrWindow(AppConfig2.GetSplashLevel4(), 0);
					splashTimer4 = AppConfig2.GetSplashTimeout();

					splashTimerMin = splashTimer4 * 0.9f;
				}
				else
				{
					initStartLevel();
				}
			}
			else
			{
				initStartLevel();
			}
		}

		private void initStartLevel()
		{
		  
			splashTimer4 = 0;

			Guard.NullLocalVariable(AppConfig2.GetStartLevel(), "Please, setup startLevel scene in Assets/Resources/Common/Config/dataModel.txt file");
			loadStartLevel();
		}

		private void loadStartLevel()
		{
			if (AppConfig2.IsCollectorsEdition())
			{
				GameContext.Levels.loadLevelOrWindow(AppConfig2.GetStartLevelCollectorsEdition(), 1);
			}
			else
			{
				GameContext.Levels.loadLevelOrWindow(AppConfig2.GetStartLevel(), 0);
			}
		}

		public virtual void Update()
		{
			Frames++;
			if (Time.realtimeSinceStartup > FutureInterval)
			{
				Fps = Frames / (Time.realtimeSinceStartup - LastInterval);
				Frames = 0;
				LastInterval = Time.realtimeSinceStartup;
				FutureInterval = Time.realtimeSinceStartup + UpdateInterval;

				if (myDebugStats != null)
				{
					myDebugStats.onFutureIntervalUpdated();
				}
			}

			Trigger.syncCheckTriggers();

			if (myCheckSplashes)
			{
				if (splashTimer > 0)
				{
					splashTimer -= Time.deltaTime * 1000;
					if (splashTimer <= 0 || (splashTimer < splashTimerMin && GameContext.Windows.isAnyClicked()))
					{
						initSplash2();
					}
				}
				else if (splashTimer2 > 0)
				{
					splashTimer2 -= Time.deltaTime * 1000;
					if (splashTimer2 <= 0 || (splashTimer2 < splashTimerMin && GameContext.Windows.isAnyClicked()))
					{
						initSplash3();
					}
				}
				else if (splashTimer3 > 0)
				{
					splashTimer3 -= Time.deltaTime * 1000;
					if (splashTimer3 <= 0 || (splashTimer3 < splashTimerMin && GameContext.Windows.isAnyClicked()))
					{
						initSplash4();
					}
				}
				else if (splashTimer4 > 0)
				{
					splashTimer4 -= Time.deltaTime * 1000;
					if (splashTimer4 <= 0 || (splashTimer4 < splashTimerMin && GameContext.Windows.isAnyClicked()))
					{
						initStartLevel();
					}
				}
			}

			GameContext.UpdateFrame();
			App.Cheats.HoverContext.update();
			TweenManager.update();
			ManuscriptEngine.update();

			Vector3 rp = GameContext.MainCamera().ScreenToWorldPoint( new Vector3( Screen.width, Screen.height ) );
			Vector3 lp = GameContext.MainCamera().ScreenToWorldPoint( Vector3.zero );

			if ( rp != myRightTopPoint || lp != myLeftBottomPoint )
			{
				myRightTopPoint = rp;
				myLeftBottomPoint = lp;

				GameContext.FrameUpdater.SetFullScreen(Screen.fullScreen, true);
			}
		}

		#if !UNITY_EDITOR

		public void HandleException(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Exception)
			{
			}
		}

#endif

		void OnApplicationPause(bool pause)
		{
			GameContext.Events.fireEvent(new ApplicationPauseChangedEvent(pause));
			App.Cheats.ClickBlocker.PauseSounds(pause);
		}

		void OnApplicationFocus(bool hasFocus)
		{
			App.Cheats.ClickBlocker.PauseSounds(!hasFocus);
			GameContext.SceneRouter.SetPaused(!hasFocus);
		}

		public DataModel getGameDataModel()
		{
			if (myDataModel==null)
			{
				prepareGameResourcesInformation();
			}

			return myDataModel;
		}

		public void prepareGameResourcesInformation()
		{
			myDataModel = createDataModel();
			JsonSerializer.unSerializeAsText("Config/dataModel", myDataModel);

			onProcessDataModel(myDataModel);
		}

		protected abstract DataModel createDataModel();

		protected abstract void onProcessDataModel(DataModel model);

		protected void processComics(LevelObject levelObject, bool isFinal, JobCallback completed)
		{
			if (isFinal)
			{
				myCurrentComics = levelObject.getAfterwordComics();
			}
			else
			{
				myCurrentComics = levelObject.getForewordComics();
			}

			if (!AppConfig2.IsDebugMode() || DebugConfig.getBool("ShowComicsAndDialogs", true))
			{
				if (myCurrentComics != null)
				{
					myCurrentComics.onComplete(delegate ()
					{
						if (isFinal)
						{
							myCurrentComics.destroyFramePopup();
						}
						completed();
					});

					myCurrentComics.start();
					return;
				}
			}

			completed();
		}

		public void processDialog(Dialog dialog, JobCallback completed)
		{
			if (myCurrentDialog!=null)
			{
				myCurrentDialog.cancelJob();
				myCurrentDialog.destroy();
			}

			myCurrentDialog = dialog;

			if (myCurrentDialog!=null)
			{
				myCurrentDialog.addHandler(delegate()
				{
					completed();
				}, null);

				if (!AppConfig2.IsDebugMode() || DebugConfig.getBool("ShowComicsAndDialogs", true))
				{
					myCurrentDialog.resetCurrentFrame();
					myCurrentDialog.start();
				}
				else
				{
					myCurrentDialog.finish();
				}
			}
			else
			{
				completed();
			}
		}

		protected void processForeword(LevelObject levelObject, JobCallback completed)
		{
	        if (GameContext.IsEditorRunning())
		    {
                 completed();
                 return;

		    }   

			processComics(
					levelObject,
					false,
					delegate ()
					{
						processDialog(
							levelObject.getDialog("forewordDialog"),
							delegate () {
								completed();
							}
						);
					});
		}

		protected void processAfterword(LevelObject levelObject, JobCallback completed)
		{
            if (GameContext.IsEditorRunning())
			{
				completed();
				return;
			}

			processDialog(
					levelObject.getDialog("afterwordDialog"),
					delegate () {
						processComics(
							levelObject,
							true,
							delegate ()
							{
								completed();
							});
					});
		}

		public virtual int getIntSourceConstant(string key)
		{
			throw new System.NotImplementedException("Please, override method");
		}

		public virtual float getFloatSourceConstant(string key)
		{
			throw new System.NotImplementedException("Please, override method");
		}

		public virtual bool getBoolSourceConstant(string key)
		{
			throw new System.NotImplementedException("Please, override method");
		}

		public virtual Str getStrSourceConstant(string key)
		{
			throw new System.NotImplementedException("Please, override method");
		}

		public virtual float getWorkTimeCoeff(Entity targetEntity)
		{
			return 1f;
		}

	}
}
