namespace Alignments
{
	/// <summary>
	/// Button skins; ButtonSkin.ParseButtonSkin maps names to it (none are defined yet).
	/// </summary>
	public enum ba
	{
	}
}
