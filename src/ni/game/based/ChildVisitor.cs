namespace ni.game.based
{
	/// <summary>
	/// Called for each child by BaseObject.forEachChildren; returning false stops the walk.
	/// </summary>
	public delegate bool ChildVisitor(BaseObject child);
}
