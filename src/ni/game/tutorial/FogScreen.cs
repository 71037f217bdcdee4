/*
 * Refits this window's transform to the camera on every update, after the base update has run.
 */
namespace ni.game.tutorial
{
	public class FogScreen : ni.ui.UIWindowBaseObject
	{
		public FogScreen ()
		{
		}

		protected override void onUpdateEvent ()
		{
			base.onUpdateEvent ();

			Effects.PositionUtils.fitToCamera (transform, 10f);
		}
	}
}
