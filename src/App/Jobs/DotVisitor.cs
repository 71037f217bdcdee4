namespace App.Jobs
{
	/// <summary>
	/// Visitor of DotRegistry.ForEachDot; returning false stops the walk.
	/// </summary>
	public delegate bool DotVisitor(ni.game.spots.Dot dot);
}
