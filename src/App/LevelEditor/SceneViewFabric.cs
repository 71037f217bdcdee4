using ni.game.based;

namespace App.LevelEditor
{
	/// <summary>
	/// Window factory of SceneView.WindowPath: the window is created as a SceneView and then
	/// loaded from its file, which runs its onCreated.
	/// </summary>
	public class SceneViewFabric : BaseObjectFabric<SceneView>
	{
		public SceneViewFabric() : base(false, true)
		{
		}
	}
}
