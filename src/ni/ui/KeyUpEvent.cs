/*
 * Event payload holding one Unity KeyCode, left writable after construction.
 */
using UnityEngine;
using ni.events;

namespace ni.ui {
  public class KeyUpEvent : AbstractEvent {
    public KeyCode myKeyCode;

    public KeyUpEvent(KeyCode keyCode)    {
      myKeyCode = keyCode;
    }
  }
}
