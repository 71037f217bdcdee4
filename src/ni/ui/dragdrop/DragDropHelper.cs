/*
 * Turns raw drag input into offsets while Enabled is true. The first drag call only records the
 * gap between the start position and the cursor's world point, fires the start delegate and
 * returns false. Later calls report cursor plus gap minus start. For example, with start (2,0) and
 * the first cursor at (1,0), the gap is (1,0). A later cursor at (3,0) then gives (2,0).
 */
using App.Jobs;

using UnityEngine;

namespace ni.ui.dragdrop
{
	public class DragDropHelper
	{
		private bool myEnabled;

		private bool myDrag;
		private Vector3 mouseShift;

		public Callback myStartDragDelegate;

		public DragDelegate myDragDelegate;

		public Callback myStopDragDelegate;

		public bool Enabled
		{
			get
			{
				return myEnabled;
			}
			set
			{
				myEnabled = value;
			}
		}

		public void stopDrag()
		{
			if (!Enabled)
			{
				return;
			}

			// Clears the drag state so the next drag call starts a new drag.
			myDrag = false;
			if (myStopDragDelegate != null)
			{
				myStopDragDelegate();
			}
		}

		public bool drag(Vector3 startPosition, Vector3 delta, Vector3 mouse)
		{
			if (!myEnabled)
			{
				return false;
			}

			Vector3 mousePos = GameContext.MainCamera().ScreenToWorldPoint(mouse);
			if (!myDrag)
			{
				myDrag = true;
				mouseShift = startPosition - mousePos;
				if (myStartDragDelegate != null)
				{
					myStartDragDelegate();
				}
				return false;
			}

			if (myDragDelegate != null)
			{
				Vector3 toSecondFingerPosition = startPosition;
				Vector3 deltaPosition = mousePos + mouseShift - toSecondFingerPosition;
				myDragDelegate(deltaPosition);
			}
			return true;
		}

		public delegate void DragDelegate(Vector3 delta);
	}
}
