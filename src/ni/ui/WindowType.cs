namespace ni.ui
{
	/// <summary>
	/// Window layers, bottom to top; the value is the layer index in WindowManager.
	/// </summary>
	public enum WindowType
	{
		Main,
		HUD,
		Form,
		Popup,
		Tooltip,
		System,
		SystemTop,
		SystemTopNoModal
	}
}
