namespace ni.game.based
{
	/// <summary>
	/// Made by a MeshAnimatorObject for itself once it is set up; it holds that object.
	/// </summary>
	public class ObjectApplier
	{
		private readonly MeshAnimatorObject myTarget;

		public ObjectApplier(MeshAnimatorObject target)
		{
			myTarget = target;
		}
	}
}
