/*
 * Key frame command "play": run on a part, it sets the part's stop handler running, and a part
 * without that component is left as it is.
 */
using ni.game.based;
using App.Editor.Events;

namespace ni.animation.mesh
{
	/// <summary>
	/// Lets the part's own animation run.
	/// </summary>
	public class PlayCommand : KeyFrameCommand
	{
		public const string NAME = "play";

		public override string getName()
		{
			return NAME;
		}

		public override void doCommand(MeshAnimator animator, BaseObject part)
		{
			StopHandlerComponent stopHandler = getStopHandler(part);
			if (stopHandler != null)
			{
				stopHandler.SetRunning(true);
			}
		}
	}
}
