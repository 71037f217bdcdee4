/*
 * Base scene object for windows, which are stacked on layers by GameContext.Windows. show and hide
 * only queue showNow and hideNow as jobs on the primary ticker. Those methods toggle activity,
 * register or unregister the window under its window type, and then call the onShow and onHide
 * hooks. Unserializing rebuilds three layer children (background, gridground, foreground) and
 * reads the window size from properties. A non-zero size gives the window a box collider used for
 * hover. Subclasses react to resolution changes by overriding onChangeScreenSize, which onCreated
 * subscribes to.
 */
using UnityEngine;
using ni.game.based;
using ni.serialization;
using ni.events;
using ni.utils.str;
using ni.utils.math;
using App.Jobs;
using ScreenEvents;
using Effects;

namespace ni.ui {
  public class UIWindowBaseObject : SceneBaseObject {
    /// <summary>
    /// Zero means setWindowSize creates no collider.
    /// </summary>
    private Vector2     myWindowSize     = Vector2.zero;
    /// <summary>
    /// Passed to addWindow in showNow, so it must be set before the window is shown.
    /// </summary>
    private WindowType  myWindowType     = WindowType.Popup;
    /// <summary>
    /// Multicast delegate run from the base onHide; an override that skips base.onHide also skips
    /// these callbacks.
    /// </summary>
    private Callback    myOnHideDelegate;
    /// <summary>
    /// Run first in hideNow, while the window is still active and registered.
    /// </summary>
    private Callback    myOnBeforeHideDelegate;
    private BoxCollider myBoxCollider;

    private static readonly Str str_window_size_x = Str.create("window.size.x");
    private static readonly Str str_window_size_y = Str.create("window.size.y");

    public UIWindowBaseObject() {}
    public void setWindowType(WindowType windowType = WindowType.Popup) {
      myWindowType = windowType;
    }

    /// <summary>
    /// Runs from _unSerializeImpl only when callOnCreate is true, after the layers and size are in
    /// place.
    /// </summary>
    protected override void onCreated() {
      base.onCreated();
      registerForUpdates();
      listenEvents<ResolutionChangedEvent>(onChangeScreenSize);
    }

    protected virtual void onShow() {}
    protected virtual void onHide() {
      if (myOnHideDelegate != null)
        myOnHideDelegate();
    }

    public void addOnBeforeHideDelegate(Callback onBeforeHideDelegate) {
      myOnBeforeHideDelegate += onBeforeHideDelegate;
    }

    public void addOnHideDelegate(Callback onHideDelegate) {
      myOnHideDelegate += onHideDelegate;
    }

    public void removeOnHideDelegate(Callback onHideDelegate) {
      myOnHideDelegate -= onHideDelegate;
    }

    protected virtual void onChangeScreenSize(ResolutionChangedEvent evt) {}

    #region "show/hide"
    public virtual void show() {
      // Defers the work to a ticker job instead of showing the window inside the current call.
      GameContext.PrimaryTicker.Add(0, new JobCallback(() => showNow()), "show window", false, 0);
    }

    public virtual void showNow() {
      setActive(true);
      GameContext.Windows.addWindow(this, myWindowType);
      onShow();
    }

    /// <summary>
    /// Order matters: before-hide callbacks see the window still live, then it is deactivated and
    /// removed from its layer, and only then does onHide fire.
    /// </summary>
    public virtual void hideNow() {
      if (myOnBeforeHideDelegate != null)
        myOnBeforeHideDelegate();

      setActive(false);
      GameContext.Windows.removeWindow(this);
      onHide();
    }

    public virtual void hide() {
      GameContext.PrimaryTicker.Add(0, new JobCallback(() => hideNow()), "hide window", false, 0);
    }
    #endregion

    /// <summary>
    /// Old children are destroyed from last to first with DestroyImmediate, so they are gone before
    /// prepareStructure recreates the layers.
    /// </summary>
    protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
      for (int i = transform.childCount - 1; i >= 0; i--) {
        Transform child = transform.GetChild(i);
        UnityEngine.Object.DestroyImmediate(child.gameObject);
      }
      prepareStructure();

      // False here keeps the base from calling onCreated; it runs once at the end, after the size
      // is applied.
      base._unSerializeImpl(serializer, false);

      // These offsets replace the 0/-10/-20 set by prepareStructure, giving layers 0.1 apart.
      BackgroundLayer.transform.localPosition = new Vector3(0,  0,   0  );
      GridgroundLayer.transform.localPosition = new Vector3(0,  0, -0.1f);
      ForegroundLayer.transform.localPosition = new Vector3(0,  0, -0.2f);

      // A missing property gives size 0 on that axis; for example "window.size.x" = "300" gives
      // sizeX 300.
      float sizeX;
      if (getPropertyValue(str_window_size_x) != null)
        NIMathUtils.TryParse(getPropertyValue(str_window_size_x).ToString(), out sizeX);
      else
        sizeX = 0;

      float sizeY;
      if (getPropertyValue(str_window_size_y) != null)
        NIMathUtils.TryParse(getPropertyValue(str_window_size_y).ToString(), out sizeY);
      else
        sizeY = 0;

      setWindowSize(new Vector2(sizeX, sizeY));

      if (callOnCreate)
        onCreated();
    }
    
    /// <summary>
    /// GetOrAddComponent reuses an existing collider. A zero size changes neither the collider nor
    /// its hover registration. The collider has depth 0 and takes the window's x and y.
    /// </summary>
    public void setWindowSize(Vector2 size) {
      myWindowSize = size;
      if (myWindowSize != Vector2.zero) {
        myBoxCollider = PositionUtils.GetOrAddComponent<BoxCollider>(this);
        myBoxCollider.size = new Vector3(getWindowSize().x, getWindowSize().y, 0);
        registerHoverCollider(myBoxCollider, null);
      }
    }

    /// <summary>
    /// Reads the property as an integer: "0" gives false, any other number such as "1" gives true,
    /// and a missing key gives false.
    /// </summary>
    protected bool getBoolProperty(Str key) {
      bool flag = false;
      if (getPropertyValue(key) != null) {
        int res;
        NIMathUtils.TryParse(getPropertyValue(key).ToString(), out res);
        flag = (res == 0) ? false : true;
      }
      return flag;
    }

    /// <summary>
    /// The three layers are added in a fixed order and spaced 10 units apart in z, with the
    /// foreground having the most negative z.
    /// </summary>
    private void prepareStructure() {
      BackgroundLayer           = createObject<DisplayObject>(null, true);
      BackgroundLayer.name      = "background";
      addChild(BackgroundLayer, new Vector3(0, 0, 0), false);

      GridgroundLayer           = createObject<DisplayObject>(null, true);
      GridgroundLayer.name      = "gridground";
      addChild(GridgroundLayer, new Vector3(0, 0, 0), false);

      ForegroundLayer           = createObject<DisplayObject>(null, true);
      ForegroundLayer.name      = "foreground";
      addChild(ForegroundLayer, new Vector3(0, 0,  0), false);

      BackgroundLayer.transform.localPosition = new Vector3(0,    0,   0);
      GridgroundLayer.transform.localPosition = new Vector3(0,    0, -10);
      ForegroundLayer.transform.localPosition = new Vector3(0,    0, -20);
    }

    /*Скорректировать сортировку слоев в zOffset*/
    public void correctZOrderForLayers(float mul) {
      // Scales the base spacing: with mul 0.01 the layers sit at 0, -0.1 and -0.2, the same
      // spacing as after unserializing.
      BackgroundLayer.transform.localPosition = new Vector3(0, 0,     0   );
      GridgroundLayer.transform.localPosition = new Vector3(0, 0, -10 * mul);
      ForegroundLayer.transform.localPosition = new Vector3(0, 0, -20 * mul);
    }

    public virtual void moveTo(Vector3 pos) {
      // Keeps the current world z, so the depth set by the window layer survives the move.
      transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    /// <summary>
    /// Sizes are ignored; only the layer children are built for the editor.
    /// </summary>
    public override void prepareForEditor(int xSize, int ySize) {
      prepareStructure();
    }

    public Vector2 getWindowSize() {
      return myWindowSize;
    }
  }
}
