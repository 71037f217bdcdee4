namespace ni.ui
{
	/// <summary>
	/// Kinds of input events routed to windows through WindowEvent.
	/// </summary>
	public enum WindowEventType
	{
		MOUSE_ENTER,
		MOUSE_LEAVE,
		MOUSE_DOWN,
		MOUSE_UP,
		MOUSE_WHEEL,
		DRAG_START,
		DRAG,
		DRAG_STOP,
		RAYCAST_ENTER,
		RAYCAST_LEAVE,
		BTN_CLICK
	}
}
