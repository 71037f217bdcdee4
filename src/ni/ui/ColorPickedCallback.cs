using UnityEngine;

namespace ni.ui
{
	/// <summary>
	/// Receives the colour chosen in a ColorPickerWindow.
	/// </summary>
	public delegate void ColorPickedCallback(Color color);
}
