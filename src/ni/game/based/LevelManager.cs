/*
 * Switches the game between levels and full-screen windows, fading a black shade over the screen
 * during each switch. loadLevelAsync, loadWindowAsync and loadLevelOrWindow first clear gameplay
 * tweens and the secondary ticker, then optionally fade the shade in. Only then do they fire the
 * unload and start-loading events and schedule the real swap on the primary ticker. When the swap
 * runs, it hides the shade, unloads every tracked scene, creates a fresh scene and builds the
 * level or window in it. Every loaded path is pushed on a state stack. The static InLevel flag
 * turns on 500 ms after LevelLoadedEvent and off on LevelUnLoadedEvent.
 */
namespace ni.game.based
{
	using camera;
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using ni.ui;
	using utils.str;
	using utils.calc;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using utils.math;
	using gameresources.events;
	using Alignments;
	using App.Jobs;
	using App.LevelEditor;
	using Effects;
	using ScreenEvents;
	
	public class LevelManager
	{
		private UIWindowBaseObject myShadeWindow;
		private ShadeTint myTint;
		private bool myFading;
		private int sceneCounter;
		/// <summary>
		/// Every scene this manager knows of, whether found at construction, created or loaded;
		/// unloadAllScenes unloads and forgets them all.
		/// </summary>
		private readonly List<Scene> myScenes = new List<Scene>();
		private Type myLevelObjectType = typeof(LevelObject);
		/// <summary>
		/// Holds the path of each level or window as it is loaded; getPreviousStatePath pops the
		/// newest one.
		/// </summary>
		private readonly NodeStack<Str> myStates = new NodeStack<Str>(100u);

		private static bool myInLevel = false;
		private LoadSceneEvent startLoadingSceneEvent = new LoadSceneEvent(true);
		private LoadSceneEvent finishLoadingSceneEvent = new LoadSceneEvent(false);

		/// <summary>
		/// The one shade tween alive at a time; destroyTween clears it before a new one starts and
		/// when one finishes.
		/// </summary>
		private FloatTween myShadingTween;
		/// <summary>
		/// True while the unshade tween runs. It makes createUnshadingTween ignore repeated calls,
		/// and stops the shade-in tween from writing alpha.
		/// </summary>
		private bool myShadingOut;

		/// <summary>
		/// The last positive level number parsed from a path, reused for paths containing
		/// "tempLevel".
		/// </summary>
		private int myPrevLevelNum = -1;

		public LevelManager()
		{
			// запоминаем текущие сцены
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				// Scenes already open at construction are recorded so the first unloadAllScenes
				// removes them too.
				Scene sceneAt = SceneManager.GetSceneAt(i);
				myScenes.Add(sceneAt);
			}

			GameContext.Events.registerListener<LevelLoadedEvent>(onLevelLoadedHandler);
			GameContext.Events.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedHandler);
		}

		private void onLevelLoadedHandler(LevelLoadedEvent anEvent)
		{
			// InLevel becomes true only after a 500 ms delay on the primary ticker, not at the
			// moment the level finishes loading.
			GameContext.PrimaryTicker.Add(500, () => { InLevel = true; }, "test", false, 0);
		}

		private void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
		{
			InLevel = false;
		}

		public static bool InLevel
		{
			get { return myInLevel; }
			set
			{
				myInLevel = value;
			}
		}

		#region Шейдинг/анШейдинг

		public Str getPreviousStatePath()
		{
			return myStates.Pop();
		}

		#endregion

		public void setLevelObjectType(Type levelObjectType)
		{
			myLevelObjectType = levelObjectType;
		}

		public void fadingOn()
		{
			myFading = true;
		}

		public UIWindowBaseObject getShadeWindow()
		{
			// The shade window is built lazily on first use and then reused. It starts inactive
			// and is shown only by the shading methods.
			if (myShadeWindow == null)
			{
				myShadeWindow = BaseObject.createObject<UIWindowBaseObject>(null, true);
				myShadeWindow.name = "ShadeWindow";

				OffscreenCameraTexture offTex = BaseObject.createObject<OffscreenCameraTexture>(null, true);
				myShadeWindow.addChild(offTex, Vector3.zero, false);
				offTex.myTextureSizeX = 200;
				offTex.myTextureSizeY = 200;
				offTex._onCreated();
				// The 200x200 offscreen camera starts with every layer and then drops the four
				// named ones; ShadeTint on it draws the black overlay, whose Alpha the tweens
				// drive.
				offTex.getCamera().cullingMask = -1;
				myTint = offTex.AddComponent<ShadeTint>();
				myTint.Color = Color.black;
				myTint.Alpha = 0.5f;
				myTint.updateShader();
				CameraUtils.excludeLayer(offTex.getCamera(), "Offscreen");
				CameraUtils.excludeLayer(offTex.getCamera(), "Offscreen1");
				CameraUtils.excludeLayer(offTex.getCamera(), "CompoundButton");
				CameraUtils.excludeLayer(offTex.getCamera(), "SlideArea");

				myShadeWindow.setActive(false);
				
				GameContext.AddRootChild(myShadeWindow);
			}
			return myShadeWindow;
		}

		public void unloadAllScenes()
		{
			GameContext.Windows.removeAllWindows();
			GameContext.SceneRouter.stopAllSounds();
			GameContext.SceneRouter.Clear();
			
			// UnloadSceneAsync finishes later, so the old level root can outlive this call.
			// Renaming it keeps a lookup for "LevelObjects" from finding it instead of the root
			// created next.
			GameObject levelObjects = GameObject.Find("LevelObjects");
			if (levelObjects != null)
			{
				levelObjects.name = String.Empty;
			}
			
			foreach (Scene s in myScenes)
			{
				SceneManager.UnloadSceneAsync(s);
			}
			myScenes.Clear();

			GameContext.ProfileStore.UnloadUnused();
		}

		public string sceneName()
		{
			// Names run scene1, scene2 and so on, giving each createScene call a name not used
			// before.
			sceneCounter++;
			return "scene" + sceneCounter;
		}

		public Scene createScene(string sceneName)
		{
			Scene scene = SceneManager.CreateScene(sceneName);
			SceneManager.SetActiveScene(scene);
			myScenes.Add(scene);
			return scene;
		}

		public void loadScene(string sceneName)
		{
			// Single mode replaces all loaded scenes. The scene is still added to myScenes so a
			// later unloadAllScenes unloads it.
			SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
			myScenes.Add(SceneManager.GetSceneByName(sceneName));
		}

		public void loadSceneAsync(string sceneName, int timeoutInMilliSeconds)
		{
			// The delay comes from the primary ticker and is not Unity's asynchronous loading; the
			// unload and load run together when the timeout fires.
			GameContext.PrimaryTicker.Add(timeoutInMilliSeconds, delegate
			{
				GameContext.Levels.unloadAllScenes();
				loadScene(sceneName);
			}, "Transfer Scene : " + sceneName, false, 0);
		}

		public static int getLevelNumFromPath(string path)
		{
			// Every non-digit is removed and the remaining digits are joined, so "levels/level12"
			// gives 12, while "world2/level05" gives 205.
			string digitsOnly = Regex.Replace(path, "[^0-9]", String.Empty);
			int number;
			NIMathUtils.TryParse(digitsOnly, out number);
			return number;
		}

		void destroyTween()
		{
			if (myShadingTween != null)
			{
				myShadingTween.destroy(false);
				myShadingTween = null;
			}
		}

		public void createShadingTween(TweenCallback tweenCompleted = null)
		{
			getShadeWindow().setActive(true);
			getShadeWindow().transform.localPosition = Vector3.zero;
			
			destroyTween();

			// With fading off (the default until fadingOn), the callback runs at once, before this
			// method returns, and no tween is made.
			if (!myFading)
			{
				if (tweenCompleted != null)
				{
					tweenCompleted();
				}
				return;
			}

			// Alpha restarts from 0 unless an unshade is running, in which case the updater below
			// ignores values and the unshade keeps control.
			if (!myShadingOut)
			{
				myTint.Alpha = 0;
				myTint.updateShader();
			}
			myShadingTween = new FloatTween(
							0.5f,
							0,
							1,
							EaseCurves3.Calculate,
							delegate(object value)
							{
								if (myShadingOut)
								{
									return;
								}
								myTint.Alpha = (float) value;
								myTint.updateShader();
							},
							false);
			// The completion handler runs the caller's callback (in most cases the scene swap) and
			// then drops the tween.
			myShadingTween.SetOnComplete(delegate
			{
				if (tweenCompleted != null)
				{
					tweenCompleted();
				}
				destroyTween();
			});
			TweenManager.Add(myShadingTween);
		}

		public void createUnshadingTween(float shadingTime = 0.5f)
		{
			if (myShadingOut)
			{
				return;
			}

			// The flag is set before the fading check and cleared right away when fading is off,
			// so it stays set only while a tween really runs.
			myShadingOut = true;

			if (!myFading)
			{
				myShadingOut = false;
				return;
			}

			getShadeWindow().setActive(true);

			myTint.Alpha = 1;
			myTint.updateShader();

			getShadeWindow().transform.localPosition = Vector3.zero;

			destroyTween();
			myShadingTween = new FloatTween(
									shadingTime,
									1,
									0,
									EaseCurves.EaseOut,
									delegate(object value)
									{
										myTint.Alpha = (float) value;
										myTint.updateShader();
									},
									false);
			// On completion the shade is hidden, re-entry is allowed again, and
			// "UnshadingTween:completed" is announced to listeners.
			myShadingTween.SetOnComplete(delegate
			{
				destroyTween();
				getShadeWindow().setActive(false);
				myShadingOut = false;
				GameContext.Events.fireEvent(new ActionEvent("UnshadingTween:completed"));
			});
			TweenManager.Add(myShadingTween);
		}
		#region Load level async

		private void _loadLevelAsync(Str levelPath, int timeoutInMilliSeconds, bool directFile)
		{
			// These events fire at once; the unload, new scene and level build happen only when
			// the ticker delay runs out.
			GameContext.Events.fireEvent(new LevelUnLoadedEvent());
			GameContext.Events.fireEvent(startLoadingSceneEvent);
			GameContext.PrimaryTicker.Add(timeoutInMilliSeconds, delegate
			{
				getShadeWindow().setActive(false);
				GameContext.Levels.unloadAllScenes();
				createScene(sceneName());
				__system_loadLevel(levelPath, directFile);
				GameContext.Events.fireEvent(finishLoadingSceneEvent);
			}, "Load level : " + levelPath, false, 0);
		}

		public void loadLevelAsync(Str levelPath, int timeoutInMilliSeconds, bool withShading = true, bool directFile = false)
		{
			// Gameplay tweens and secondary ticker jobs of the outgoing level are dropped before
			// the transition begins.
			TweenManager.destroyGameplayTweens();
			GameContext.SecondaryTicker.Clear();

			if (withShading)
			{
				// With shading, the load is chained to the end of the fade-in, so the timeout
				// counts from the moment the screen is fully dark.
				createShadingTween(delegate { _loadLevelAsync(levelPath, timeoutInMilliSeconds, directFile); });
			}
			else
			{
				_loadLevelAsync(levelPath, timeoutInMilliSeconds, directFile);
			}
		}

		#endregion

		public void loadWindowAsync<T>(Str windowPath, int timeoutInMilliSeconds, bool loadFromFile = true) where T : UIWindowBaseObject
		{
			TweenManager.destroyGameplayTweens();
			GameContext.SecondaryTicker.Clear();

			createShadingTween(delegate
			{
				GameContext.Events.fireEvent(new LevelUnLoadedEvent());
				GameContext.Events.fireEvent(startLoadingSceneEvent);
				GameContext.PrimaryTicker.Add(
					timeoutInMilliSeconds,
					delegate
					{
						getShadeWindow().setActive(false);
						GameContext.Levels.unloadAllScenes();
						createScene(sceneName());
						loadWindow<T>(windowPath, loadFromFile);
						GameContext.Events.fireEvent(finishLoadingSceneEvent);
					}, "Load window : " + windowPath, false, 0);
			});
		}

		private T loadWindow<T>(Str windowPath, bool loadFromFile = true) where T : UIWindowBaseObject
		{
			myStates.Push(windowPath);

			// The window gets T as its component type and the same "LevelObjects" name as a level
			// root, so unloadAllScenes renames it the same way.
			UIWindowBaseObject window = GameContext.Windows.addWindowAsComponent(windowPath, typeof(T));
			window.name = "LevelObjects";

			if (loadFromFile)
			{
				window.loadFromFile(windowPath);
			}

			// Windows and levels are both placed at z 900.
			PositionUtils.setZOrderRecursively(window.transform, 900f);
			window.TransformDataComponent.z = 900;

			GameContext.Windows.addWindow(window, WindowType.Main);

			GameContext.Events.fireEvent(new UIWindowLoadedEvent(windowPath, window));

			return window as T;
		}

		public LevelObject __system_loadLevel(Str levelPath, bool directFile)
		{
			#region Pushing state

			myStates.Push(levelPath);

			#endregion

			#region Clearing variables flagged as clearAfterLevelLoading and values variables

			// Every logic variable is reset before the level is built, so start conditions applied
			// during loading begin from defaults.
			List<CalcVarBase> varBases = GameContext.GameLogic.getVariables();
			for (int i = 0; i < varBases.Count; i++)
			{
				CalcVarBase varBase = varBases[i];
				varBase.setDefaultValue();
			}

			#endregion

			#region Initialize new LevelManager

			LevelObject levelObject = LevelObject.createLevelObject(myLevelObjectType);
				
			//set level num
			if (!levelPath.String.Contains("tempLevel"))
			{
				int levelNum = getLevelNumFromPath(levelPath.String);
				if (levelNum > 0)
				{
					myPrevLevelNum = levelNum;
					levelObject.setLevelNum(levelNum);
				}
			}
			else if (myPrevLevelNum > 0)
			{
				levelObject.setLevelNum(myPrevLevelNum);
			}
			
			
			GameContext.Events.fireEvent(new LevelPreLoadEvent());
			// A failed file load is recorded, not rethrown, so the partly built level is still
			// placed, registered and announced.
			try
			{
				if (directFile)
				{
					levelObject.loadFromDirectFile(levelPath);
				}
				else
				{
					levelObject.loadFromFile(levelPath);
				}
			}

			catch (Exception ex)
			{
				GameContext.Errors.registerException(ex, string.Empty);
			}

			PositionUtils.setZOrderRecursively(levelObject.transform, 900f);
			levelObject.TransformDataComponent.z = 900;
			// Layers are spaced 150 apart in z: background 0, gridground -150, foreground -300.
			levelObject.setScaleForZ(150);

			levelObject.onLoaded();

			// Variables flagged clearAfterLevelLoading are reset a second time, after onLoaded,
			// undoing any values set during loading.
			varBases = GameContext.GameLogic.getVariables(Str.create("clearAfterLevelLoading"));
			for (int i = 0; i < varBases.Count; i++)
			{
				CalcVarBase varBase = varBases[i];
				varBase.setDefaultValue();
			}

			GameContext.Windows.addWindow(levelObject, WindowType.Main);

			GameContext.Events.fireEvent(new LevelLoadedEvent(levelObject));

			#endregion

			return levelObject;
		}

		public void loadLevelOrWindow(Str startLevel, int timeout = 0)
		{
			// An ordinal substring test decides: "UI/Windows/Menu" loads as a window, and any path
			// without "Windows" loads as a level.
			if (startLevel.String.IndexOf("Windows", StringComparison.Ordinal) != -1)
			{
				loadWindowAsync<UIWindowBaseObject>(startLevel, timeout);
			}
			else
			{
				loadLevelAsync(startLevel, timeout);
			}
		}
	}

	public class LoadSceneEvent : ni.events.AbstractEvent
	{
		/// <summary>
		/// True on the event fired when loading starts, false on the one fired when it finishes;
		/// the manager reuses one instance of each.
		/// </summary>
		public readonly bool isStarted;

		public LoadSceneEvent(bool isStarted)
		{
			this.isStarted = isStarted;
		}
	}
}
