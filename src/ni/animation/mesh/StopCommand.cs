using ni.game.based;
using App.Editor.Events;

namespace ni.animation.mesh
{
	/// <summary>
	/// Holds the part's own animation on its current frame.
	/// </summary>
	public class StopCommand : KeyFrameCommand
	{
		public const string NAME = "stop";

		public override string getName()
		{
			return NAME;
		}

		public override void doCommand(MeshAnimator animator, BaseObject part)
		{
			StopHandlerComponent stopHandler = getStopHandler(part);
			if (stopHandler != null)
			{
				stopHandler.SetRunning(false);
			}
		}
	}
}
