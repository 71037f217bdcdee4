namespace App.Jobs
{
	/// <summary>
	/// Visitor of DotRegistry.ForEachDot; returning false stops the walk.
	/// </summary>
	public delegate bool F(ni.game.spots.Dot dot);
}
