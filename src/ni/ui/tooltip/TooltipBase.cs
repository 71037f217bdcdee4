using ni.game.based;
using UnityEngine;

namespace ni.ui.tooltip
{
	/// <summary>
	/// A box shown for an owner object: its content (getContent) is built once, on setup, and
	/// the first Multiline found in it is the box's main window, whose size is the tooltip's
	/// window size.
	/// </summary>
	public class TooltipBase : DisplayObject
	{
		private BaseObject myContent;
		private Multiline myMainWindow;

		/// <summary>
		/// Builds the content; the base tooltip has none.
		/// </summary>
		protected virtual BaseObject getContent()
		{
			return null;
		}

		public virtual void setup(BaseObject tooltipOwner)
		{
			prepareContent();
			onSetup(tooltipOwner);
		}

		/// <summary>
		/// Called once the content exists; fills and places the box.
		/// </summary>
		protected virtual void onSetup(BaseObject tooltipOwner)
		{
		}

		/// <summary>
		/// Builds and adds the content on the first call only.
		/// </summary>
		protected void prepareContent()
		{
			if (myContent != null)
			{
				return;
			}
			myContent = getContent();
			if (myContent == null)
			{
				return;
			}
			addChild(myContent, Vector3.zero, false);
			myMainWindow = myContent as Multiline;
			if (myMainWindow == null)
			{
				myContent.forEachChildren<Multiline>(delegate(BaseObject child)
				{
					myMainWindow = (Multiline)child;
					return false;
				}, true);
			}
		}

		public Multiline getTooltipMainWindow()
		{
			return myMainWindow;
		}

		public override float getWindowWidth()
		{
			return myMainWindow != null ? myMainWindow.getWindowWidth() : base.getWindowWidth();
		}

		public override float getWindowHeight()
		{
			return myMainWindow != null ? myMainWindow.getWindowHeight() : base.getWindowHeight();
		}

		/// <summary>
		/// Rebuilds the main window after its parts were resized.
		/// </summary>
		protected override void onApplyModifications()
		{
			if (myMainWindow != null)
			{
				myMainWindow.applyModifications();
			}
		}
	}
}
