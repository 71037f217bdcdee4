/*
 * Base for editor component panels that can fold into a FoldedComponentPanel. The fold state lives
 * in SettingsStorage under ComponentName plus _Folded: the fold button writes true and the folded
 * bar writes false. UpdateFoldState reads it to pick which part is shown, and GetHeight reads it
 * to give the panel's height in a ComponentStack.
 */
namespace App.LevelEditor
{
	public class ComponentPanelBase : ni.game.based.DisplayObject
	{
		protected string ComponentName = string.Empty;
		protected bool FoldEnabled = true;
		protected ni.ui.UIWindowBaseObject Window;
		protected global::App.DebugTools.FoldedComponentPanel FoldedPanel;
		public ComponentPanelBase()
		: base()
		{
		}

		protected override void onCreated()
		{
			// If the subclass window has no FoldingButton child, folding is turned off and no
			// folded panel is made.
			ni.game.based.ui.NIButton foldingButton = this.getChildByName<ni.game.based.ui.NIButton>("FoldingButton");
			if (foldingButton != null) {
				foldingButton.addListener(new ni.game.based.ui.NIButtonBase.onButtonPressed(this.OnFoldButtonPressed));
			} else {
				this.FoldEnabled = false;
			}

			if (this.FoldEnabled) {
				this.FoldedPanel = global::App.DebugTools.FoldedComponentPanel.Create(this.ComponentName, GetWidth());
				this.addChild(this.FoldedPanel, new UnityEngine.Vector3(), false);
			}
		}

		public float GetWidth()
		{
			return this.Window.getWindowSize().x;
		}

		public float GetHeight()
		{
			bool folded = global::App.Cheats.SettingsStorage.GetBool(this.ComponentName + "_Folded", false);
			return folded ? this.FoldedPanel.GetButtonHeight() : this.Window.getWindowSize().y;
		}

		protected bool UpdateFoldState()
		{
			bool folded = global::App.Cheats.SettingsStorage.GetBool(this.ComponentName + "_Folded", false);
			// Returns the stored flag even when folding is disabled, so callers such as
			// SyncFromSpot skip their refresh whenever it is true.
			if (this.FoldEnabled) {
				this.FoldedPanel.setActive(folded);
				this.Window.setActive(!folded);
			}

			return folded;
		}

		public virtual void SetFolded(bool folded)
		{
		}

        public virtual void apply()
        {
        }

		private void OnFoldButtonPressed(ni.game.based.ui.NIButtonBase button)
		{
			global::App.Cheats.SettingsStorage.SetBool(this.ComponentName + "_Folded", true, true);
			global::App.Jobs.GameContext.Events.fireEvent<global::App.Editor.Events.ComponentFoldedEvent>(new global::App.Editor.Events.ComponentFoldedEvent(this.ComponentName));
		}
	}
}
