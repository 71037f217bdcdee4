using ni.game.based;

namespace ni.ui
{
	/// <summary>
	/// Opens the splash window files (Data/Windows/splash..splash4) as UIWindowBase windows; the
	/// picture is a sprite of the file, and the boot manager times the splash and skips it on a
	/// click.
	/// </summary>
	public class SplashWindowFabric : BaseObjectFabric<UIWindowBase>
	{
		public SplashWindowFabric() : base(false, true)
		{
		}
	}
}
