namespace Alignments
{
	/// <summary>
	/// Hoverable sprite skins; HoverableSpriteSkins.ParseHoverableSpriteSkin maps names to it
	/// (none yet).
	/// </summary>
	public enum HoverableSpriteSkin
	{
	}
}
