/*
 * Editor colour picker that opens a non-modal top window, fills four spin controls from a Color
 * and, on OK, builds a Color from them for the caller's callback. create uses the spin fields
 * right after openWindow returns, so onCreated must have looked them up by then.
 */
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
	/// <summary>
	/// Editor popup (Data/Windows/ColorPickerWindow) to choose a colour with the spin controls
	/// "RedSpin", "GreenSpin", "BlueSpin" (0-255) and "AlphaSpin" (0-100). "OkButton" hands the
	/// colour to the callback and closes, "CancelButton" only closes.
	/// </summary>
	public class ColorPickerWindow : UIWindowBase
	{
		private static readonly Str str_windowPath = Str.create("Data/Windows/ColorPickerWindow");

		private ColorPickedCallback myCallback;
		private NISpinControl myRedSpin;
		private NISpinControl myGreenSpin;
		private NISpinControl myBlueSpin;
		private NISpinControl myAlphaSpin;

		public static ColorPickerWindow create(Color color, ColorPickedCallback callback)
		{
			ColorPickerWindow window = App.Jobs.GameContext.Windows.openWindow<ColorPickerWindow>(str_windowPath, WindowType.SystemTopNoModal);
			window.myCallback = callback;
			// Channels scale from 0-1 to the spin ranges: a red of 0.5 is set as 127.5, an alpha
			// of 0.5 as 50.
			window.myRedSpin.setValue(color.r * 255f, false);
			window.myGreenSpin.setValue(color.g * 255f, false);
			window.myBlueSpin.setValue(color.b * 255f, false);
			window.myAlphaSpin.setValue(color.a * 100f, false);
			return window;
		}

		protected override void onCreated()
		{
			base.onCreated();
			myRedSpin = getChildByName<NISpinControl>("RedSpin");
			myGreenSpin = getChildByName<NISpinControl>("GreenSpin");
			myBlueSpin = getChildByName<NISpinControl>("BlueSpin");
			myAlphaSpin = getChildByName<NISpinControl>("AlphaSpin");
			getChildByName<NIButton>("OkButton").addListener(delegate
			{
				// Without a callback, OK only closes, like Cancel.
				if (myCallback != null)
				{
					// Dividing back gives 0-1 channels, e.g. a red of 200 becomes about 0.78.
					myCallback(new Color(myRedSpin.getValue() / 255f, myGreenSpin.getValue() / 255f, myBlueSpin.getValue() / 255f, myAlphaSpin.getValue() / 100f));
				}
				destroy();
			});
			getChildByName<NIButton>("CancelButton").addListener(delegate
			{
				destroy();
			});
		}
	}
}
