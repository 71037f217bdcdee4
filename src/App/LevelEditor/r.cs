using ni.game.based;

namespace App.LevelEditor
{
	/// <summary>
	/// Window factory of SceneView.cvg: the window is created as a SceneView and then loaded from
	/// its file, which runs its onCreated.
	/// </summary>
	public class r : BaseObjectFabric<SceneView>
	{
		public r() : base(false, true)
		{
		}
	}
}
