namespace ni.game.based
{
	/// <summary>
	/// Type of MeshAnimator.myBaseObjectHolderApplier, which stays null in this game.
	/// </summary>
	public class BaseObjectHolderApplier
	{
	}
}
