/*
 * Key frame command "visible": sets the part's visibility to the flag given at construction, and
 * writes that flag beside the command name.
 */
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
	/// <summary>
	/// Shows or hides the part.
	/// </summary>
	public class VisibleCommand : KeyFrameCommand
	{
		public const string NAME = "visible";

		private readonly bool myVisible;

		public VisibleCommand(bool visible)
		{
			myVisible = visible;
		}

		public override string getName()
		{
			return NAME;
		}

		public override void doCommand(MeshAnimator animator, BaseObject part)
		{
			part.Visible = myVisible;
		}

		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			// KeyFrameCommand.create reads this back and treats a missing flag as true.
			serializer.add("visible", myVisible);
		}
	}
}
