namespace ni.game.based.ui
{
	/// <summary>
	/// An edit box whose text code sets; only while Interactable does it take typing.
	/// </summary>
	public class InputFieldObject : NIEditBox
	{
		public bool Interactable { get; set; } = true;

		/// <summary>
		/// Shows the text without calling the change delegate.
		/// </summary>
		public void setText(string text)
		{
			setValue(text, false);
		}

		protected override bool canFocus()
		{
			return Interactable;
		}
	}
}
