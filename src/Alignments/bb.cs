namespace Alignments
{
	/// <summary>
	/// Checkbox skins; CheckboxSkin.ParseCheckboxSkin maps names to it (none are defined yet).
	/// </summary>
	public enum bb
	{
	}
}
