namespace ni.ui
{
	/// <summary>
	/// A control with a window size; children lay themselves out against their parent's size.
	/// </summary>
	public interface IWindowControl
	{
		float getWindowWidth();

		float getWindowHeight();
	}
}
