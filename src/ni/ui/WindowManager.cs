/*
 * Keeps UI windows in eight layers, one per window type, and tracks per-frame mouse, raycast and
 * keyboard state. Windows are built from registered factories or by type, loaded from layout
 * files, and placed in the layer for their type. They can also be opened behind a blurred
 * screenshot of the scene. Layers are visited from last to first, so the last layer counts as the
 * top, both for finding the top window and for routing window events, which stop at the first
 * layer that handles them. Tick must run once per frame: it fills the hovered-collider map and top
 * hit that the query methods read, and turns key state changes into key events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using ni.utils.str;
using ni.game.based;
using ni.utils;
using ni.serialization;
using ni.animation;
using ni.utils.mesh;
using ni.utils.material;
using ni.events;
using Alignments;
using Effects;
using App.Editor.Events;
using App.Jobs;
using App.Cheats;
using ScreenEvents;

namespace ni.ui {
	/// <summary>
	/// Управляет группой UI окон.
	/// </summary>
	public class WindowManager {
		/// <summary>
		/// addWindow and getLayerZBase both use (int)windowType as an index, so the order of these
		/// Add calls has to follow the WindowType numbering. stopUpdatingWindows,
		/// startUpdatingWindows and resetUpdatingWindowsAfterSystemRemoved also rely on the System
		/// layer sitting at index 5.
		/// </summary>
		public WindowManager() {
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.Main), false, true));
			
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.HUD), false, false));
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.Form), false, false));
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.Popup), true, false));
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.Tooltip), false, false));
			
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.System), true, true));
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.SystemTop), true, false));
			myLayers.Add(new WindowsLayer(this, getLayerZBase(WindowType.SystemTopNoModal), false, false));

			// Window events go to dispatchEvent, which offers them to the layers from the top
			// down.
			WindowEvent.listen(dispatchEvent);

			staticEventRouter.registerListener<FullScreenChangedEvent>(evt => {
				setFullscreen(Screen.fullScreen);
			});
			staticEventRouter.registerListener<ApplicationPauseChangedEvent>(evt => {
				myPressedKeys.Clear();
			});

			// Every KeyCode is recorded so Tick can poll each one. Its pressed flag starts false
			// at the index equal to the key's integer value, which is how Tick and isKeyPressed
			// look it up.
			Array keys = Enum.GetValues(typeof(KeyCode));
			foreach (KeyCode key in keys) {
				myAllKeyCodes.Add(key);
				myPressedKeys.Set((int)key, false);
			}
		}
		
		/// <summary>
		/// Создать объект для перекрытия окон с необходимым UIType.
		/// </summary>
		public BaseObject createFogScreen(WindowType windowType = WindowType.SystemTop) {
			// The fog screen is an empty object placed in the given layer, SystemTop unless
			// stated; removing it is left to the caller.
			BaseObject baseObject = BaseObject.createObject<BaseObject>(null, true);
			baseObject.name = "fogScreen";
			addWindow(baseObject, windowType);
			return baseObject;
		}
		
		/// <summary>
		/// Возвращает объект, привязанный к коллайдеру.
		/// </summary>
		public BaseObject getRegisteredCollider(Collider collider) {
			// Tick uses the same map, so only registered colliders can become hovered.
			return myColliders.Get(collider);
		}

		/// <summary>
		/// Регистрирует коллайдер.
		/// </summary>
		public void registerCollider(Collider collider, BaseObject baseObject) {
			myColliders.Put(collider, baseObject);
		}
		
		/// <summary>
		/// Разрегистрирует коллайдер.
		/// </summary>
		public void unRegisterCollider(Collider collider) {
			myColliders.Remove(collider);
		}
		
		/// <summary>
		/// Вызывается после удаления окна или изменения его порядка.
		/// </summary>
		public void afterRemoveWindow() {
			// Update tracking is reset first, then the top window is looked up from the last layer
			// down. onWindowOnTopEvent fires only when that window differs from the one seen on
			// the previous call, so repeated calls with an unchanged stack send nothing. When
			// every layer is empty, the previous window is kept.
			resetUpdatingWindowsAfterSystemRemoved();
			for (int i = myLayers.Count - 1; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				BaseObject windowOnTop = windowsLayer.getWindowOnTop();
				if (windowOnTop != null) {
					if (windowOnTop != myOnTopWindow) {
						myOnTopWindow = windowOnTop;
						myOnTopWindow.onWindowOnTopEvent();
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Возвращает окно поверх всех.
		/// </summary>
		public BaseObject getWindowOnTop() {
			// Same top-down scan as afterRemoveWindow but without notifying; returns null when
			// every layer is empty.
			for (int i = myLayers.Count - 1; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				BaseObject windowOnTop = windowsLayer.getWindowOnTop();
				if (windowOnTop != null) {
					return windowOnTop;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Возвращает базовую Z-координату слоя для типа окна.
		/// </summary>
		public float getLayerZBase(WindowType windowType) {
			// Example: (int)windowType == 2 gives 400. Later layers get smaller values, matching
			// Tick, which takes the hit with the smallest z as the top one. An index outside 0 to
			// 7 throws IndexOutOfRangeException.
			return LayerZBase[(int)windowType];
		}

		/// <summary>
		/// Регистрирует фабрику окна по имени файла окна.
		/// </summary>
		public void registerWindowFabric(Str windowPath, IBaseObjectFabric windowFabric) {
			// Dictionary.Add throws ArgumentException if the same path is registered twice.
			myWindowFactories.Add(windowPath, windowFabric);
		}
		
		/// <summary>
		/// Добавить окно.
		/// </summary>
		public void addWindow(BaseObject window, WindowType windowType = WindowType.Form) {
			// Only UIWindowBaseObject windows learn their type; any other BaseObject is just
			// placed in the layer chosen by windowType.
			UIWindowBaseObject windowBaseObject = window as UIWindowBaseObject;
			if (windowBaseObject != null) {
				windowBaseObject.setWindowType(windowType);
			}
			myLayers[(int)windowType].addWindow(window);
		}
		
		/// <summary>
		/// Удалить окно.
		/// </summary>
		public void removeWindow(BaseObject window) {
			// Every layer is asked to remove the window, so the caller need not know which layer
			// holds it.
			for (int i = myLayers.Count - 1; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				windowsLayer.removeWindow(window);
			}
		}
		
		private JsonSerializer getFirstChildren(JsonSerializer serializer) {
			// Returns the first element of the "children" array, or null when the array is missing
			// or empty.
			JsonSerializer.Array childrens = serializer.getArray("children");
			if (childrens != null && childrens.size() > 0) {
				return childrens.getItem(0);
			}
			return null;
		}
		
		/// <summary>
		/// A factory registered for windowFile takes precedence; otherwise an object of the given
		/// type is created. The result is neither added to a layer nor loaded from the file. The
		/// cast throws InvalidCastException if the factory's product is not a UIWindowBaseObject.
		/// </summary>
		public UIWindowBaseObject addWindowAsComponent(Str windowFile, Type type) {
			IBaseObjectFabric objectFabric;
			myWindowFactories.TryGetValue(windowFile, out objectFabric);
			if (objectFabric != null) {
				return (UIWindowBaseObject) objectFabric.createInstance();
			}
			return BaseObject.createObject<UIWindowBaseObject>(type, false);
		}
		
		public TWindowControl loadWindowControl<TWindowControl>(string path) where TWindowControl : BaseObject {
			// The control is described by the first child of the file's "foreground" object. That
			// child's "class" string picks the runtime type through Type.GetType, and the same
			// JSON node is then unserialized into it. A foreground without children makes
			// childObject null, so reading "class" fails.
			JsonSerializer jsonObject = JsonSerializer.createFromTextFile(Str.create(path), true);
			JsonSerializer foreground = jsonObject.getObject("foreground");
			JsonSerializer childObject = getFirstChildren(foreground);
			String windowClass = childObject.getString("class", String.Empty);
			TWindowControl windowControl = BaseObject.createObject<TWindowControl>(Type.GetType(windowClass), false);
			windowControl.unSerialize(childObject);
			return windowControl;
		}
		
		public TWindow createAsControl<TWindow>(string name) where TWindow : UIWindowBaseObject {
			// Slashes become underscores, e.g. "ui/shop/Main" names the object "ui_shop_Main"; the
			// window is not placed in any layer.
			string n = name.Replace('/', '_');
			TWindow window = BaseObject.createObject<TWindow>(null, false);
			window.name = n;
			return window;
		}
		
		public TWindow createWindow<TWindow>(WindowType windowType = WindowType.Form) where TWindow : UIWindowBaseObject {
			// The type's full name is only the initial name; openWindow replaces it with a name
			// derived from the file path.
			TWindow window = this.createAsControl<TWindow>(typeof(TWindow).FullName);
			addWindow(window, windowType);
			return window;
		}
		
		/// <summary>
		/// Установить полноэкранный режим.
		/// </summary>
		public void setFullscreen(bool isFullscreen) {
			// The fullscreen-changed listener in the constructor and
			// resetUpdatingWindowsAfterSystemRemoved both reapply Screen.fullScreen through here.
			GameContext.FrameUpdater.SetFullScreen(isFullscreen, false);
		}

		/// <summary>
		/// Layers 0 through 5, up to and including the System layer, are told to stop updating; the
		/// layers above are left alone.
		/// </summary>
		private void stopUpdatingWindows() {
			for (int i = 5; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				windowsLayer.stopUpdatingWindows();
			}
		}

		/// <summary>
		/// Restarts layers 0 through 4 only; the System layer at index 5 is handled by
		/// resetUpdatingWindowsAfterSystemRemoved.
		/// </summary>
		private void startUpdatingWindows() {
			for (int i = 4; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				windowsLayer.startUpdatingWindows();
			}
		}
		
		private void resetUpdatingWindowsAfterSystemRemoved() {
			// When the System layer reports a top window, the lower layers stay stopped and only
			// fullscreen is reapplied. Otherwise, layers 0 through 4 are restarted.
			bool hasTopWindow = myLayers[5].resetUpdatingWindowsAfterSystemRemoved();
			if (hasTopWindow) {
				setFullscreen(Screen.fullScreen);
			} else {
				startUpdatingWindows();
			}
		}

		private BaseObject createBlurScreen(BaseObject window = null) {
			// The fog screen sits in the SystemTop layer while the blur plane fades and is
			// destroyed when the tween completes.
			BaseObject fogScreen = createFogScreen();
			fogScreen.name = "fog: blurScreen";

			int width = Screen.width;
			int height = Screen.height;
			Camera camera = GameContext.MainCamera();
			// The blur effect is enabled for the single camera.Render below, so the captured frame
			// is blurred, and disabled again once the plane is set up.
			ni.utils.RapidBlurEffect rapidBlurEffect = PositionUtils.GetOrAddComponent<ni.utils.RapidBlurEffect>(camera.gameObject);
			rapidBlurEffect.DownSampleNum = 3;
			rapidBlurEffect.BlurSpreadSize = 0.0f;
			rapidBlurEffect.BlurIterations = 4;
			rapidBlurEffect.enabled = true;

			// The camera renders once into a temporary render texture, whose pixels are read back
			// into screenShot. The camera target and the active render texture are reset before
			// the render texture is destroyed.
			RenderTexture renderTexture = new RenderTexture(width, height, 24) {name = "createBlurScreen_rt"};
			camera.targetTexture = renderTexture;
			Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
			renderTexture.name = "createBlurScreen_screenShot";
			camera.Render();
			RenderTexture.active = renderTexture;
			screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			camera.targetTexture = null;
			RenderTexture.active = null;
			BaseObject.destroy(renderTexture);
			// The screenshot goes through a PNG encode and LoadImage into a second texture, and
			// the first texture is destroyed. The second one lives until baseObject is destroyed.
			byte[] bytes = screenShot.EncodeToPNG();
			Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false) {name = "createBlurScreen"};
			texture.LoadImage(bytes);
			BaseObject.destroy(screenShot);
			
			BaseObject baseObject = BaseObject.createObject<BaseObject>(null, true);
			// The world point of the top-right screen corner gives the plane's width and height.
			Vector3 bg = GameContext.MainCamera().ScreenToWorldPoint(new Vector3(width, height));
			MeshUtils.createPlaneMesh(baseObject, bg.x, bg.y);
			MeshRenderer renderer = baseObject.GetComponent<MeshRenderer>();
			// mainTexture is set on the shared material, so every user of myFogShaderMaterial sees
			// it. renderer.material then gives this renderer its own copy, so the _HSLAAdjust
			// changes below affect only this plane.
			renderer.sharedMaterial = myFogShaderMaterial;
			renderer.sharedMaterial.mainTexture = texture;
			rapidBlurEffect.enabled = false;
			
			renderer.material.SetVector("_HSLAAdjust", new Vector4(0, 0, 0, 0));
			
			baseObject.rendererHolder = new RendererHolder(renderer, null, delegate {}, () => true);
			EntityBase entity = baseObject.getEntity();
			RendererHolder2 rendererHolder2 = entity.GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
			rendererHolder2.renderer = baseObject.rendererHolder;
			// Each tween update writes its value into the fourth component of _HSLAAdjust,
			// starting from the zero vector set above.
			FloatTween tween = new FloatTween(0.5f, 0f, 1f, EaseCurves3.Calculate, value => {
				float v = (float)value;
				renderer.material.SetVector("_HSLAAdjust", new Vector4(0, 0, 0, v));
			}, false);
			// When the tween ends, layers 0 to 5 stop updating, the waiting window (if any) is
			// shown and the temporary fog screen is destroyed.
			tween.SetOnComplete(() => {
				stopUpdatingWindows();
				if (window != null) {
					window.setActive(true);
				}
				fogScreen.destroy();
			});
			TweenManager.Add(tween);
			// The decoded texture is owned by the blur plane and destroyed with it.
			baseObject.addDestroyHandler(() => {
				BaseObject.destroy(texture);
			});
			baseObject.name = "createBlurScreen";
			return baseObject;
		}
		
		/// <summary>
		/// Открыть окно с затемнением предыдущих окон.
		/// </summary>
		public void openWithFog<TWindow>(TWindow popupWindow, Callback completed = null, TweenFabricDelegate tweenCreator = null) where TWindow : UIWindowBaseObject {
			
			// The popup is hidden while createBlurScreen renders the camera, so it is not part of
			// the blurred image.
			popupWindow.setActive(false);
			
			BaseObject blurScreen = createBlurScreen(popupWindow);
			
			// A child already named like the new blur plane is destroyed first, so opening again
			// does not keep an older plane under the popup.
			BaseObject collisionShape = popupWindow.getChildByName(blurScreen.name);
			if (collisionShape != null) {
				collisionShape.destroy();
			}
			
			// z + 1 puts the plane one unit further along z than the popup, which under Tick's
			// smallest-z-on-top rule places it behind. The transform and the
			// TransformDataComponent are both set so they agree.
			blurScreen.transform.position = new Vector3(0, 0, popupWindow.transform.localPosition.z + 1);
			blurScreen.TransformDataComponent.setPosition(0, 0, popupWindow.transform.localPosition.z + 1);
			popupWindow.setActive(true);

			Tween tween;
			// A custom tween creator wins over the default sink effect. A null tween skips
			// animation and attaches the blur plane at once.
			if (tweenCreator != null) {
				tween = tweenCreator(popupWindow);
			} else {
				tween = EffectFactory.SinkEffect(popupWindow, false);
			}
			if (tween != null) {
				// Destroying the popup also destroys its running tween. On completion, the blur
				// plane is parented to the popup before completed runs.
				popupWindow.addDestroyHandler(() => {
					tween.destroy(false);
				});
				tween.SetOnComplete(() => {
					popupWindow.addChild(blurScreen, new Vector3());
					if (completed != null) {
						completed();
					}
				});
				TweenManager.Add(tween);
			} else {
				popupWindow.addChild(blurScreen, new Vector3());
				if (completed != null) {
					completed();
				}
			}
			// The blur plane is destroyed together with the popup.
			popupWindow.addDestroyHandler(() => {
				if (blurScreen != null) {
					blurScreen.destroy();
				}
			});
		}

		/// <summary>
		/// Открыть окно с эффектом затухания заднего фона.
		/// </summary>
		public void openWindowWithShadingTween<TWindow>(Str windowFile, WindowType windowType = WindowType.Form, bool withFog = false) where TWindow : UIWindowBaseObject {
			if (withFog) {
				// The blur is captured before the shading tween starts. The window is opened
				// inside the shading callback and receives the blur plane as a child behind it.
				BaseObject blurScreen = createBlurScreen();
				GameContext.Levels.createShadingTween(() => {
					UIWindowBaseObject window = openWindow<TWindow>(windowFile, windowType);
					BaseObject collisionShape = window.getChildByName(blurScreen.name);
					if (collisionShape != null) {
						collisionShape.destroy();
					}
					window.addDestroyHandler(() => {
						if (blurScreen != null) {
							blurScreen.destroy();
						}
					});
					blurScreen.transform.position = new Vector3(0, 0, window.transform.localPosition.z + 1);
					blurScreen.TransformDataComponent.setPosition(0, 0, window.transform.localPosition.z + 1);
					window.addChild(blurScreen, new Vector3());
					// Unshading is queued on the primary ticker with a delay of 1500 after the
					// window opens.
					GameContext.PrimaryTicker.Add(1500, () => {
						GameContext.Levels.createUnshadingTween(0.5f);
					}, "DelayedUnshadingTweenJob", false, 0);
				});
			} else {
				GameContext.Levels.createShadingTween(() => {
					openWindow<TWindow>(windowFile, windowType);
					GameContext.PrimaryTicker.Add(1500, () => {
						GameContext.Levels.createUnshadingTween(0.5f);
					}, "DelayedUnshadingTweenJob", false, 0);
				});
			}
		}
		
		/// <summary>
		/// Открыть окно.
		/// </summary>
		public TWindow openWindowWithFog<TWindow>(Str windowFile, WindowType windowType = WindowType.Form, TweenFabricDelegate tweenCreator = null) where TWindow : UIWindowBaseObject {
			return openWindow<TWindow>(windowFile, windowType, tweenCreator, true);
		}
		
		/// <summary>
		/// Открыть окно.
		/// </summary>
		public TWindow openWindow<TWindow>(Str windowFile, WindowType windowType = WindowType.Form, TweenFabricDelegate tweenCreator = null, bool withFog = false) where TWindow : UIWindowBaseObject {
			IBaseObjectFabric objectFabric;
			// A registered factory builds the window and decides through needLoadFromFile whether
			// the layout file is read; without a factory the window is created from TWindow and
			// always loaded. In both cases the window is added to its layer before loading. If the
			// factory's product is not a TWindow, as yields null.
			myWindowFactories.TryGetValue(windowFile, out objectFabric);
			TWindow window;
			if (objectFabric != null) {
				window = objectFabric.createInstance() as TWindow;
				addWindow(window, windowType);
				if (objectFabric.needLoadFromFile()) {
					window.loadFromFile(windowFile);	
				}
			} else {
				window = this.createWindow<TWindow>(windowType);
				window.loadFromFile(windowFile);
			}
			// The window is renamed after its file, e.g. "windows/Shop" becomes "windows_Shop",
			// replacing the type name set by createWindow.
			Str theName = windowFile.replace("/", "_");
			window.name = theName.String;	
			
			// With fog, the tween creator is handed to openWithFog. Without fog, a non-null tween
			// is started and destroyed together with the window.
			if (withFog) {
				openWithFog(window, null, tweenCreator);
			} else if (tweenCreator != null) {
				Tween tween = tweenCreator(window);
				if (tween != null) {
					window.addDestroyHandler(() => {
						tween.destroy(false);
					});
					TweenManager.Add(tween);
				}
			}
			return window;
		}
		
		public bool isWindowAccessibleForEvents(BaseObject obj) {
			// Every layer can veto; a single false makes the object inaccessible.
			for (int i = myLayers.Count - 1; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				if (!windowsLayer.isWindowAccessibleForEvents(obj)) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Распределить по слоям событие <c>WindowEvent</c>.
		/// </summary>
		public void dispatchEvent(WindowEvent _event) {
			// The first layer, top-down, that returns true consumes the event, and lower layers
			// never see it.
			for (int i = myLayers.Count - 1; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				if (windowsLayer.dispatchEvent(_event)) {
					break;
				}
			}
		}
		
		/// <summary>
		/// Удалить все окна.
		/// </summary>
		public void removeAllWindows() {
			for (int i = myLayers.Count - 1; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				windowsLayer.removeAllWindows();
			}
		}
		
		/// <summary>
		/// Удалить окно по имени.
		/// </summary>
		public void removeWindowsByName(string name) {
			for (int i = myLayers.Count - 1; i >= 0; --i) {
				WindowsLayer windowsLayer = myLayers[i];
				windowsLayer.removeWindowsByName(name);
			}
		}
		
		/// <summary>
		/// Определяет, есть ли хит для выбранного коллайдера.
		/// </summary>
		public bool hasCollision(Collider collider, out RaycastHit hit) {
			// Dictionary.TryGetValue throws ArgumentNullException on a null key, so null is
			// answered here with false and an empty hit.
			if(collider == null) {
				hit = new RaycastHit();
				return false;
			}
			return myHoveredColliders.TryGetValue(collider, out hit);
		}
		
		/// <summary>
		/// Определяет ближайший коллайдер.
		/// </summary>
		public RaycastHit getTopCollision() {
			// Holds the hovered hit with the smallest z from the last Tick, or an empty hit when
			// nothing registered was hovered.
			return myTopRaycastHit;
		}
		
		/// <summary>
		/// Возвращает хит для выбранного коллайдера.
		/// </summary>
		public RaycastHit getCollision(Collider collider) {
			// Unknown colliders give an empty RaycastHit. Unlike hasCollision, there is no null
			// guard, so a null collider throws.
			RaycastHit hit;
			myHoveredColliders.TryGetValue(collider,out hit);
			return hit;
		}
		
		/// <summary>
		/// Возвращает, есть ли назитая мышь в пределах перехвата UnityEngine.UI. 
		/// </summary>
		public bool isMouseLockedByUI() {
			return myMouseLockedByUI;
		}
		
		/// <summary>
		/// Возвращает, была ли нажата левая кнопка мыши в данном фрейме.
		/// </summary>
		public bool isLBPressed() {
			return myLBPressed;
		}

		/// <summary>
		/// Возвращает, была ли нажата правая кнопка мыши в данном фрейме.
		/// </summary>
		public bool isRBPressed() {
			return myRBPressed;
		}
		
		/// <summary>
		/// Возвращает, было ли нажата левая или правая кнопка мыши в данном фрейме.
		/// </summary>
		public bool isAnyPressed() {
			return isLBPressed() || isRBPressed();
		}
		
		/// <summary>
		/// Возвращает, был ли клик левой кнопкой мыши в данном фрейме.
		/// </summary>
		public bool isLBClicked() {
			return myLBClicked;
		}
		
		/// <summary>
		/// Возвращает, был ли клик правой кнопкой мыши в данном фрейме.
		/// </summary>
		public bool isRBClicked() {
			return myRBClicked;
		}
		
		/// <summary>
		/// Возвращает, был ли клик левой или правой кнопкой мыши в данном фрейме.
		/// </summary>
		public bool isAnyClicked() {
			return isLBClicked() || isRBClicked();
		}
		
		/// <summary>
		/// Возвращает положение мыши.
		/// </summary>
		public static Vector3 getMousePoint() {
			return Input.mousePosition;
		}

		/// <summary>
		/// Добавить коллайдер в список исключений.
		/// </summary>
		public void addColliderToIgnoreList(Collider collider) {
			myIgnoredColliders.Add(collider);
		}
		
		/// <summary>
		/// Удалить коллайдер из списка исключений.
		/// </summary>
		public void removeColliderFromIgnoreList(Collider collider) {
			myIgnoredColliders.Remove(collider);
		}
		
		/// <summary>
		/// Возвращает true, если коллайдер находится в списке исключений.
		/// </summary>
		public bool isColliderInIgnoreList(Collider collider) {
			return myIgnoredColliders.Contains(collider);
		}

		/// <summary>
		/// Возвращает, есть ли коллайдеры попавшие в игровой рейкат.
		/// </summary>
		public bool isRaycastHitsEmpty() {
			// Counts every raw hit of the last Tick, including ignored and unregistered colliders,
			// whereas isHoveredCollidersEmpty counts only the filtered ones.
			return myRaycastHitsCount == 0;
		}
		
		/// <summary>
		/// Возвращает, есть ли объекты не из списка исключений попавшие в игровой рейкаст.
		/// </summary>
		public bool isHoveredCollidersEmpty() {
			return myHoveredColliders.Count == 0;
		}

		public float getScrollWheelInput() {
			return myScrollWheelInput;
		}
		
		/// <summary>
		/// Пересчитывает состояние для нового кадра.
		/// </summary>
		public void Tick() {
			// The scroll wheel is read before the UI check, so it stays current even over UI.
			myScrollWheelInput = Input.GetAxis("Mouse ScrollWheel");
			bool leftButtonClicked = Input.GetMouseButton(0);
			bool rightButtonClicked = Input.GetMouseButton(1);
			// Over a UI element, a held button locks the mouse to the UI and the rest of Tick is
			// skipped. Button flags, hovered colliders, the top hit, click events and key events
			// keep their previous values for that frame.
			if (EventSystem.current.IsPointerOverGameObject()) {
				if (leftButtonClicked || rightButtonClicked) {
					myMouseLockedByUI = true;
				}
				return;
			}
			// The lock is released only once the pointer is off UI and both buttons are up.
			if (myMouseLockedByUI && !leftButtonClicked && !rightButtonClicked) {
				myMouseLockedByUI = false;
			}

			myLBPressed = leftButtonClicked;
			myRBPressed = rightButtonClicked;
			myLBClicked = Input.GetMouseButtonDown(0);
			myRBClicked = Input.GetMouseButtonDown(1);

			myHoveredColliders.Clear();
			Ray ray = GameContext.MainCamera().ScreenPointToRay(getMousePoint());
			// At most 10 hits are kept, the size of myRaycastHits; Physics.RaycastNonAlloc does
			// not sort them, so the top one is found by scanning.
			myRaycastHitsCount = Physics.RaycastNonAlloc(ray, myRaycastHits, float.PositiveInfinity);
			if (myRaycastHitsCount > 0) {
				var zLocal = Single.PositiveInfinity;
				for (int i = 0; i < myRaycastHitsCount; ++i) {
					RaycastHit hit = myRaycastHits[i];
					// A hit counts only if its collider is not ignored, is registered, and passes
					// the alpha test when the object asks for one. The smallest z wins: hits at z
					// 5 and z 2 make the z 2 hit the top one.
					if (!myIgnoredColliders.Contains(hit.collider)) {
						BaseObject baseObject = myColliders.Get(hit.collider);
						if (baseObject != null && baseObject.useAlphaWithCollider && !baseObject.testAlphaForHit(hit)) {
							continue;
						}
						if (baseObject != null) {
							myHoveredColliders.Add(hit.collider, hit);
							if (zLocal > hit.point.z) {
								myTopRaycastHit = hit;
								zLocal = hit.point.z;
							}
						}
					}
				}
			}
			// Важно!  чистить в случае не вложенности в зарегестрированных коллайдеров
			if (myHoveredColliders.Count == 0) {
				myTopRaycastHit = new RaycastHit();
			}
			// Click events are fired later through the primary ticker, not inside Tick. When both
			// buttons go down in the same frame, only the left click is sent, as
			// MouseClickEvent(true).
			if (myLBClicked) {
				GameContext.PrimaryTicker.Add(0, () => {
					staticEventRouter.fireEvent(new MouseClickEvent(true));
				}, "FireMouseClickEvent", false, 0);
			} else if (myRBClicked) {
				GameContext.PrimaryTicker.Add(0, () => {
					staticEventRouter.fireEvent(new MouseClickEvent(false));
				}, "FireMouseClickEvent", false, 0);
			}

			//keyboard input begin
			for (int k = 0; k < myAllKeyCodes.GetCount(); ++k) {
				// Events fire only on transitions: a key that stays down or stays up sends
				// nothing.
				KeyCode keyCode = myAllKeyCodes.GetAt(k);
				int keyIndex = (int)keyCode;
				bool wasPressed = myPressedKeys.GetAt(keyIndex);
				bool pressed = Input.GetKey(keyCode);
				if (wasPressed && !pressed) {
					myPressedKeys.Set(keyIndex, false);
					staticEventRouter.fireEvent(new KeyUpEvent(keyCode));
				} else if (!wasPressed && pressed) {
					myPressedKeys.Set(keyIndex, true);
					staticEventRouter.fireEvent(new KeyDownEvent(keyCode));
				}
			}
			//keyboard input end
		}

		public void blockKeyPressed(bool block) {
			myKeyBlock = block;
		}

		/// <summary>
		/// Blocking affects only this query; Tick still fires key events.
		/// </summary>
		public bool isKeyPressed(KeyCode keyCode) {
			// Blocking applies only while no editor is running.
			if (myKeyBlock && !GameContext.IsEditorRunning()) {
				return false;
			}
			
			// For the shift keys, Input is consulted directly when no press was recorded, e.g. a
			// shift pressed while the pointer was over UI and Tick skipped keyboard polling.
			if (!myPressedKeys.GetAt((int) keyCode)) {
				if (keyCode == KeyCode.RightShift) {
					return Input.GetKey(KeyCode.RightShift);
				}
				if (keyCode == KeyCode.LeftShift) {
					return Input.GetKey(KeyCode.LeftShift);
				}
				return false;
			}
			return true;
		}

		public bool isAnyShiftPressed() {
			return isKeyPressed(KeyCode.RightShift) || isKeyPressed(KeyCode.LeftShift);
		}

		public bool isAnyAltPressed() {
			return isKeyPressed(KeyCode.RightAlt) || isKeyPressed(KeyCode.LeftAlt);
		}

		public bool isAnyControlPressed() {
			return isKeyPressed(KeyCode.RightControl) || isKeyPressed(KeyCode.LeftControl);
		}

		/// <summary>
		/// These static fields are shared by all WindowManager instances; the key lists are filled
		/// by the constructor.
		/// </summary>
		private static readonly EventRouter staticEventRouter = GameContext.Events;
		/// <summary>
		/// Indexed by (int)WindowType; see getLayerZBase.
		/// </summary>
		private static readonly float[] LayerZBase = {900, 500, 400, 300, 200, 100, 50, 10};
		private static readonly ActionList<bool> myPressedKeys = new ActionList<bool>(101);
		private static readonly ActionList<KeyCode> myAllKeyCodes = new ActionList<KeyCode>(101);
		
		private int myRaycastHitsCount;
		private RaycastHit myTopRaycastHit;

		private readonly List<WindowsLayer> myLayers = new List<WindowsLayer>();
		/// <summary>
		/// Caps the raycast hits handled per Tick at 10.
		/// </summary>
		private readonly RaycastHit[] myRaycastHits = new RaycastHit[10];
		private readonly Dictionary<Collider,RaycastHit> myHoveredColliders = new Dictionary<Collider,RaycastHit>();
		private readonly HashSet<Collider> myIgnoredColliders = new HashSet<Collider>();
		/// <summary>
		/// Maps each collider to its owning object; only colliders in here can be hovered.
		/// </summary>
		private readonly LookupMap<Collider, BaseObject> myColliders = new LookupMap<Collider, BaseObject>();
		private readonly Dictionary<Str, IBaseObjectFabric> myWindowFactories = new Dictionary<Str, IBaseObjectFabric>();
		
		/// <summary>
		/// Shared by all blur planes; createBlurScreen assigns each new screenshot as its main
		/// texture.
		/// </summary>
		private readonly Material myFogShaderMaterial = MaterialUtils.allocMaterialHSBA("FogShaderMaterial");
		
		/// <summary>
		/// Last window notified by afterRemoveWindow, compared against to avoid repeated
		/// notifications.
		/// </summary>
		private BaseObject myOnTopWindow;
		
		private float myScrollWheelInput;
		
		private bool myLBPressed;
		private bool myMouseLockedByUI;
		private bool myRBPressed;
		private bool myLBClicked;
		private bool myRBClicked;
		private bool myKeyBlock;
		
		/// <summary>
		/// Builds an animation for a window; returning null means the window opens without one.
		/// </summary>
		public delegate Tween TweenFabricDelegate(BaseObject baseObject);
	}
}
