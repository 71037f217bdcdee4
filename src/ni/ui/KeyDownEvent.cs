/*
 * Event payload holding one Unity KeyCode, fixed at construction.
 */
using UnityEngine;
using ni.events;

namespace ni.ui {
  public class KeyDownEvent : AbstractEvent
  {
    public readonly KeyCode myKeyCode;

    public KeyDownEvent(KeyCode keyCode)   {
      myKeyCode = keyCode;
    }
  }
}
