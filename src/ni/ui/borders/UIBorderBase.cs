namespace ni.ui.borders
{
	/// <summary>
	/// A window that frames the screen with a border resource.
	/// </summary>
	public abstract class UIBorderBase : UIWindowBaseObject
	{
		/// <summary>
		/// Shows the border of the named border animator.
		/// </summary>
		public abstract void loadBorder(string resName);
	}
}
