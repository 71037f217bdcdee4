using App.Jobs;
using ni.game.based.ui;

namespace ni.ui
{
	/// <summary>
	/// Yes/no question from a window file with "FirstText", "ActionButton" and "CancelButton"; a
	/// button's caption is its child text "Text". Either button closes the window: the action
	/// button after running the action delegate, the cancel button after the closed delegate.
	/// </summary>
	public class ConfirmationWindowMesh : UIWindowBase
	{
		private Callback myActionDelegate;
		private Callback myClosedDelegate;
		private NIButtonMesh myActionButton;
		private NIButtonMesh myCancelButton;

		protected override void onCreated()
		{
			base.onCreated();

			myActionButton = getChildByName<NIButtonMesh>("ActionButton");
			if (myActionButton != null)
			{
				myActionButton.addListener(delegate(NIButtonBaseMesh button)
				{
					if (myActionDelegate != null)
					{
						myActionDelegate();
					}
					destroy();
				});
			}

			myCancelButton = getChildByName<NIButtonMesh>("CancelButton");
			if (myCancelButton != null)
			{
				myCancelButton.addListener(delegate(NIButtonBaseMesh button)
				{
					if (myClosedDelegate != null)
					{
						myClosedDelegate();
					}
					destroy();
				});
			}
		}

		public void setFirstText(string text)
		{
			setText("FirstText", text);
		}

		public void setActionButtonText(string text)
		{
			if (myActionButton != null)
			{
				myActionButton.setText("Text", text);
			}
		}

		public void setCancelButtonText(string text)
		{
			if (myCancelButton != null)
			{
				myCancelButton.setText("Text", text);
			}
		}

		public void setActionDelegate(Callback actionDelegate)
		{
			myActionDelegate = actionDelegate;
		}

		/// <summary>
		/// Runs when the question is declined with the cancel button.
		/// </summary>
		public void setClosedDelegate(Callback closedDelegate)
		{
			myClosedDelegate = closedDelegate;
		}
	}
}
