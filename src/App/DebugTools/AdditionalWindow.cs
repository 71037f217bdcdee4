using App.Cheats;
using ni.game.based.ui;

namespace App.DebugTools
{
	/// <summary>
	/// A side window of the level editor's main panel: properties, layers or globals. Its optional
	/// PropertiesTabButton, LayersTabButton and GlobalsTabButton switch the panel to the other side
	/// windows.
	/// </summary>
	public class AdditionalWindow : ComponentStack
	{
		protected override void onCreated()
		{
			base.onCreated();
			AddTabButton("PropertiesTabButton", AdditionalWindowType.Properties);
			AddTabButton("LayersTabButton", AdditionalWindowType.Layers);
			AddTabButton("GlobalsTabButton", AdditionalWindowType.Globals);
		}

		private void AddTabButton(string buttonName, AdditionalWindowType windowType)
		{
			NIButton button = getChildByName<NIButton>(buttonName);
			if (button != null)
			{
				button.addListener(delegate(NIButtonBase pressed)
				{
					LevelEditorWindow editorWindow = CheatCommands.GetEditorSession().editorHud;
					editorWindow.SetAdditionalWindowType(windowType);
					// The new side window is filled for the current selection.
					editorWindow.RefreshLayout();
				});
			}
		}
	}
}
