/*
 * Ordered stack of windows sharing one z depth, where later entries sit on top. Adding a window
 * gives it a back-reference to this layer and restacks all z positions. Removing one restacks and
 * notifies the manager. A modal layer blocks events and access for windows below its topmost
 * active window. A stoppable layer can deactivate and reactivate all its windows at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.game.based;
using App.Jobs;
using Effects;

namespace ni.ui {

  public class WindowsLayer {

    /// <summary>
    /// List order is stacking order; the last entry is the top.
    /// </summary>
    private List<BaseObject> myWindows = new List<BaseObject>();

    private WindowManager myWindowManager;
    private float         myZOffset;
    private bool          myIsModal;
    private bool          myStoppable;

    public WindowsLayer(WindowManager windowManager, float zOffset, bool isModal, bool stoppable) {
      myWindowManager = windowManager;
      myStoppable     = stoppable;
      myZOffset       = zOffset;
      myIsModal       = isModal;
    }

    public bool isModal() {
      return myIsModal;
    }

    public void addWindow(BaseObject window) {
      // Duplicates are ignored, so a window is never stacked twice.
      if (myWindows.Contains(window))
        return;
      myWindows.Add(window);
      window._setWindowLayer(this);
      updateZOffsets();
    }

    public void removeWindow(BaseObject window) {
      int index = myWindows.IndexOf(window);
      if (index != -1) {
        myWindows.RemoveAt(index);
        updateZOffsets();
        // The manager is told only when the window was actually in this layer.
        myWindowManager.afterRemoveWindow();
      }
    }

    public BaseObject getWindowOnTop() {
      // Scans from the top; null is returned when no window is active deeply.
      for (int i = myWindows.Count - 1; i >= 0; i--) {
        BaseObject window = myWindows[i];
        if (window != null) {
          if (window.isActiveDeeply())
            return window;
        }
      }
      return null;
    }

    public void updateZOffsets() {
      for (int i = 0; i < myWindows.Count; i++) {
        BaseObject window = myWindows[i];
        if (window != null) {
          // Each index steps 2 units down from the offset: with zOffset 100, indexes 0, 1 and 2
          // get z 100, 98 and 96.
          PositionUtils.SetLocalPositionZ(window.transform, myZOffset - (i << 1));
        }
      }
    }

    public bool isWindowAccessibleForEvents(BaseObject obj) {
      int count = 0;
      // Counts active windows above obj. In a modal layer, obj is reachable only if that count is
      // 0. A window not in the list is blocked whenever a modal layer holds any active window.
      for (int i = myWindows.Count - 1; i >= 0; i--) {
        BaseObject window = myWindows[i];
        if (window == obj)
          return !(myIsModal && count != 0);
        if (window != null)
          if (window.isActiveDeeply())
            count++;
      }
      if (myIsModal && count != 0)
        return false;
      return true;
    }

    public bool dispatchEvent(WindowEvent _event) {
      int count = 0;
      // Walks top-down. The first active window that handles the event ends the walk with true. In
      // a modal layer, the first active window ends it even if unhandled. Inactive windows are
      // skipped.
      for (int i = myWindows.Count - 1; i >= 0; i--) {
        BaseObject window = myWindows[i];
        if (_event.myIsThrough)
          return window.dispatchEvent(_event);
        bool isActive = window.isActiveDeeply();
        if (isActive && window.dispatchEvent(_event))
          return true;
        if (isActive && isModal())
          return true;
        if (isActive)
          count++;
      }
      return myIsModal && count != 0;
    }

    public void removeAllWindows() {
      // Pops from the top. Windows still registered in GameContext are only dropped from the list,
      // not destroyed. A failing destroy is logged, so the remaining windows are still processed.
      // Z offsets are not recomputed and the manager is not called.
      while (myWindows.Count > 0) {
        int index = myWindows.Count - 1;
        BaseObject window = myWindows[index];
        myWindows.RemoveAt(index);
        if (!GameContext.IsRegistered(window)) {
          try {
            window.destroy();
          } catch (Exception exception) {
            GameContext.Errors.registerException(exception, string.Empty);
          }
        }
      }
      myWindows.Clear();
    }

    public void removeWindowsByName(string name) {
      // Walks backwards so removals do not shift unvisited indexes. Every entry with a matching
      // name is removed and destroyed.
      for (int i = myWindows.Count - 1; i >= 0; i--) {
        BaseObject window = myWindows[i];
        if (window != null && window.name == name) {
          myWindows.Remove(window);
          try {
            window.destroy();
          } catch (Exception exception) {
            GameContext.Errors.registerException(exception, string.Empty);
          }
        }
      }
    }

    public void stopUpdatingWindows() {
      // Non-stoppable layers ignore this and keep their windows active.
      if (myStoppable) {
        for (int i = myWindows.Count - 1; i >= 0; i--) {
          BaseObject window = myWindows[i];
          if (window != null) {
            window.setActive(false);
          }
        }
      }
    }

    public void startUpdatingWindows() {
      if (myStoppable) {
        for (int i = myWindows.Count - 1; i >= 0; i--) {
          BaseObject window = myWindows[i];
          if (window != null) {
            window.setActive(true);
          }
        }
      }
    }

    public bool resetUpdatingWindowsAfterSystemRemoved() {
      // Reactivates only the topmost non-null window and returns true. It returns false when the
      // layer is empty or every entry is null.
      for (int i = myWindows.Count - 1; i >= 0; i--) {
        BaseObject window = myWindows[i];
        if (window != null) {
          window.setActive(true);
          return true;
        }
      }
      return false;
    }
  }
}
