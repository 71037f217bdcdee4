using App.LevelEditor;
using ni.game.based.ui;

namespace App.DebugTools
{
	/// <summary>
	/// A side window that stacks component panels for the editor selection. Its optional
	/// ApplyButton calls apply on every stacked panel, which is where the globals panels save
	/// their registries.
	/// </summary>
	public class PropertiesWindowBase : AdditionalWindow
	{
		protected override void onCreated()
		{
			base.onCreated();
			NIButton applyButton = getChildByName<NIButton>("ApplyButton");
			if (applyButton != null)
			{
				applyButton.addListener(OnApplyPressed);
			}
		}

		private void OnApplyPressed(NIButtonBase button)
		{
			foreach (ComponentPanelBase component in Components)
			{
				component.apply();
			}
		}
	}
}
