using ni.game.based;
using ni.game.based.ui;
using ScreenEvents;

namespace ni.ui
{
	/// <summary>
	/// A full screen window loaded from a window file, with an optional "Logo" mesh and
	/// "BackButton". Both are placed when the window is created and again on every resolution
	/// change; a back button without a buttonAction closes the window.
	/// </summary>
	public class UIWindowBase : UIWindowBaseObject
	{
		protected MeshAnimatorObject myLogo;
		protected NIButtonMesh myBackButtonMesh;

		protected override void onCreated()
		{
			base.onCreated();

			myLogo = getChildByName<MeshAnimatorObject>("Logo");
			myBackButtonMesh = getChildByName<NIButtonMesh>("BackButton");
			if (myBackButtonMesh != null)
			{
				myBackButtonMesh.addListener(delegate(NIButtonBaseMesh button)
				{
					if (string.IsNullOrEmpty(button.BUTTON_ACTION))
					{
						destroy();
					}
				});
			}

			setLogoPosition();
			setBackButtonPosition();
		}

		public MeshAnimatorObject getLogo()
		{
			return myLogo;
		}

		/// <summary>
		/// Places the logo for the current screen; by default it stays where the file put it.
		/// </summary>
		protected virtual void setLogoPosition()
		{
		}

		/// <summary>
		/// Places the back button for the current screen; by default it stays where the file put
		/// it.
		/// </summary>
		protected virtual void setBackButtonPosition()
		{
		}

		protected override void onChangeScreenSize(ResolutionChangedEvent evt)
		{
			base.onChangeScreenSize(evt);
			setLogoPosition();
			setBackButtonPosition();
		}
	}
}
