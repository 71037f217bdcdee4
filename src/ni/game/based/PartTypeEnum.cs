namespace ni.game.based
{
	/// <summary>
	/// Role of a part in a composite animation; hotzone and bounds are technical and not drawn.
	/// </summary>
	public enum PartTypeEnum
	{
		normal,
		shadow,
		up,
		hotzone,
		bounds
	}
}
