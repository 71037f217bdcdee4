/*
 * Event payload with one read-only flag for a left-button click.
 */
using ni.events;

namespace ni.ui {
  public class MouseClickEvent:AbstractEvent {
    public readonly bool isLeftButtonClick;

    public MouseClickEvent(bool isLeftBtnClick) {
      isLeftButtonClick = isLeftBtnClick;
    }
  }
}
