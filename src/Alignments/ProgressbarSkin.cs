namespace Alignments
{
	/// <summary>
	/// Progress bar skins; ProgressbarSkins.ParseProgressbarSkin maps names to it (none yet).
	/// </summary>
	public enum ProgressbarSkin
	{
	}
}
