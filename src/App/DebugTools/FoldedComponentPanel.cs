/*
 * Bar shown when a component panel is folded, carrying the component's name as its label and an
 * unfold button stretched to the panel's width. Pressing the button stores the component's fold
 * flag as false and fires ComponentUnfoldedEvent. This mirrors the fold button in
 * ComponentPanelBase, which uses the same name_Folded settings key.
 */
using ni.utils.str;

namespace App.DebugTools
{
	public class FoldedComponentPanel : ni.ui.UIWindowBaseObject
	{
		private static readonly ni.utils.str.Str windowPath = ni.utils.str.Str.create("Data/windows/EditorFoldedComponentPanel");
		private ni.game.based.ui.NIButtonMesh unfoldButton;
		private ni.game.based.ui.NIButtonMesh unfoldButtonSmall;
		private ni.game.based.text.TextObjectTMP componentLabel;
		private string componentName;
		public FoldedComponentPanel()
		: base()
		{
		}

		public static FoldedComponentPanel Create(string name, float width)
		{
			FoldedComponentPanel panel = global::App.Jobs.GameContext.Windows.createAsControl<FoldedComponentPanel>(name + "_Folded");
			panel.loadFromFile(windowPath);
			panel.SetLabel(name);
			panel.SetWidth(width);
			return panel;
		}

		protected override void onCreated()
		{
			base.onCreated();
			this.componentLabel = this.getChildByName<ni.game.based.text.TextObjectTMP>("ComponentLabel");
			this.unfoldButton = this.getChildByName<ni.game.based.ui.NIButtonMesh>("UnfoldingButton");
			this.unfoldButtonSmall = this.getChildByName<ni.game.based.ui.NIButtonMesh>("UnfoldingButtonSmall");
			// Only the wide button listens for presses; the small one has its hover collider
			// cleared.
			this.unfoldButtonSmall.clearHoverCollider();
			this.unfoldButton.addListener(new ni.game.based.ui.NIButtonBaseMesh.onButtonPressed(this.OnUnfoldPressed));
		}

		public float GetButtonHeight()
		{
			return this.unfoldButton.getBoundsSize().y;
		}

		public void SetWidth(float width)
		{
			// Sets the x scale to the width divided by the button's bounds width, for example 6 /
			// 2 = 3. The small button moves to x = 6 / 2 - 1 / 2 = 2.5 when it is 1 wide.
			this.unfoldButton.transform.localScale = global::Effects.PositionUtils.WithX(this.unfoldButton.transform.localScale, width / this.unfoldButton.getBoundsSize().x);
			this.unfoldButtonSmall.transform.localPosition = global::Effects.PositionUtils.WithX(this.unfoldButtonSmall.transform.localPosition, (width / 2) - (this.unfoldButtonSmall.getBoundsSize().x / 2));
		}

		public void SetLabel(string name)
		{
			this.componentLabel.setTextAsIs(name);
			this.componentName = name;
		}

		private void OnUnfoldPressed(ni.game.based.ui.NIButtonBaseMesh button)
		{
			global::App.Cheats.SettingsStorage.SetBool(this.componentName + "_Folded", false, true);
			global::App.Jobs.GameContext.Events.fireEvent<global::App.Editor.Events.ComponentUnfoldedEvent>(new global::App.Editor.Events.ComponentUnfoldedEvent(this.componentName));
		}
	}
}
