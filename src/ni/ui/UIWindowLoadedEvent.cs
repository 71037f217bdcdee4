/*
 * Read-only event pairing a window path with the window object created for it.
 */
using ni.events;
using ni.utils.str;

namespace ni.ui {
  public class UIWindowLoadedEvent : AbstractEvent {
    public readonly Str windowPath;
    public readonly UIWindowBaseObject windowObject;

    public UIWindowLoadedEvent(Str windowPath, UIWindowBaseObject windowObject) {
      this.windowPath   = windowPath;
      this.windowObject = windowObject;
    }
  }
}
