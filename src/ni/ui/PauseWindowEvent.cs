/*
 * Event payload carrying a single writable flag, isOpen, set by the constructor.
 */
using ni.events;

namespace ni.ui {
  public class PauseWindowEvent : AbstractEvent {
    public bool isOpen;

    public PauseWindowEvent(bool isOpen) {
      this.isOpen = isOpen;
    }
  }
}
