/*
 * Shows and edits a dot's lock flag and its global status in the DotRegistry. ShowDot fills the
 * checkboxes, label, data text and reset button for one dot. It rebinds their listeners to a fresh
 * DotPanelHandlers that remembers that dot. The handlers write changes back through LevelEditor2
 * and DotRegistry and refresh the selected entity's spot. DotMovedEvent updates only the label,
 * and only while the editor runs and the panel is visible.
 */
namespace App.DebugTools
{
	public class GlobalDotPanel : global::App.LevelEditor.ComponentPanelBase
	{
		private ni.game.based.ui.NICheckbox lockCheckbox;
		private ni.game.based.ui.NICheckbox globalCheckbox;
		private ni.game.based.text.TextObjectTMP globalLabel;
		private ni.game.based.text.TextObjectTMP globalData;
		private static readonly ni.utils.str.Str windowPath = ni.utils.str.Str.create("Data/windows/EditorGlobalDotPanel");
		private ni.game.based.ui.NIButton resetButton;
		private ni.game.based.text.TextObjectTMP resetText;
		public GlobalDotPanel()
		: base()
		{
		}

		protected override void onCreated()
		{
			// base.onCreated is not called, so this panel gets no fold button wiring and no folded
			// panel.
			this.Window = global::App.Jobs.GameContext.Windows.createAsControl<ni.ui.UIWindowBaseObject>("GlobalDotPanel");
			this.Window.loadFromFile(windowPath);
			this.addChild(this.Window, new UnityEngine.Vector3(), false);
			this.lockCheckbox = this.getChildByName<ni.game.based.ui.NICheckbox>("LockDotMovingCheckbox");
			this.globalCheckbox = this.getChildByName<ni.game.based.ui.NICheckbox>("GlobalDotCheckbox");
			this.globalLabel = this.getChildByName<ni.game.based.text.TextObjectTMP>("GlobalDotLabel");
			this.globalData = this.getChildByName<ni.game.based.text.TextObjectTMP>("GlobalDotData");
			this.resetButton = this.getChildByName<ni.game.based.ui.NIButton>("ResetPosButton");
			this.resetText = this.getChildByName<ni.game.based.text.TextObjectTMP>("ResetPosText");
			this.listenEvents<ni.game.spots.DotMovedEvent>(new ni.events.EventCallback<ni.game.spots.DotMovedEvent>(this.OnDotMoved));
		}

		public void ShowDot(ni.game.spots.Dot dot)
		{
			// Each call creates a new handler object that captures this dot. Each checkbox drops
			// its listeners first, so only the latest dot's handler runs on a press.
			DotPanelHandlers handlers = new DotPanelHandlers();
			handlers.TargetDot = dot;
			handlers.Owner = this;
			if (this.lockCheckbox != null) {
				this.lockCheckbox.setChecked(global::App.LevelEditor.LevelEditor2.IsDotLocked(dot));
				this.lockCheckbox.removeAllListeners();
				this.lockCheckbox.addListener(new ni.game.based.ui.NIButtonBase.onButtonPressed(handlers.ToggleLock));
			}

			if (this.globalCheckbox != null) {
				this.globalCheckbox.setChecked(global::App.Editor.Events.DotRegistry.IsDotRegistered(dot));
				this.globalCheckbox.removeAllListeners();
				this.globalCheckbox.addListener(new ni.game.based.ui.NIButtonBase.onButtonPressed(handlers.ToggleGlobal));
				// The reset button's listener is rebound only when the global checkbox exists.
				this.resetButton.removeAllListeners();
			    this.resetButton.addListener(new ni.game.based.ui.NIButtonBase.onButtonPressed(handlers.ResetPosition));
			}

			this.UpdateLabel(dot);
			// The data text and the reset controls appear only for registered dots; an
			// unregistered dot shows empty data text.
			this.globalData.setTextAsIs(global::App.Editor.Events.DotRegistry.IsDotRegistered(dot) ? dot.myData.String : string.Empty);
			this.resetButton.setActive(global::App.Editor.Events.DotRegistry.IsDotRegistered(dot));
			this.resetText.setActive(global::App.Editor.Events.DotRegistry.IsDotRegistered(dot));
		}

		private void UpdateLabel(ni.game.spots.Dot dot)
		{
			if (global::App.Editor.Events.DotRegistry.IsDotMoved(dot)) {
				this.globalLabel.setTextAsIs("Global dot (moved)");
			} else {
				this.globalLabel.setTextAsIs("Global dot");
			}
		}

		private void OnDotMoved(ni.game.spots.DotMovedEvent movedEvent)
		{
			// Ignores moves when no editor is running or the panel is hidden.
			if (!global::App.Jobs.GameContext.IsEditorRunning() || !this.isActiveDeeply()) {
				return;
			}

			this.UpdateLabel(movedEvent.dot);
		}

		private sealed class DotPanelHandlers
		{
			/// <summary>
			/// The dot shown when these handlers were made, and the panel whose checkboxes and
			/// reset controls they read and toggle.
			/// </summary>
			internal ni.game.spots.Dot TargetDot;
			internal GlobalDotPanel Owner;
			public DotPanelHandlers()
			{
			}

			/// <summary>
			/// Copies the checkbox's current state into the dot's lock flag, then saves the dot.
			/// </summary>
			internal void ToggleLock(ni.game.based.ui.NIButtonBase button)
			{
				global::App.LevelEditor.LevelEditor2.SetDotLocked(this.TargetDot, this.Owner.lockCheckbox.isChecked());
				global::App.Editor.Events.DotRegistry.SaveDot(this.TargetDot, false);
			}

			internal void ToggleGlobal(ni.game.based.ui.NIButtonBase button)
			{
				// Checked moves the dot from local to global: its local entry is removed,
				// myIsLocalDot is cleared and the dot is published. Unchecked removes it from the
				// registry everywhere, marks it local and publishes it as a local dot.
				if (this.Owner.globalCheckbox.isChecked()) {
					global::App.Editor.Events.DotRegistry.RemoveLocalDot(this.TargetDot);
					this.TargetDot.myIsLocalDot = false;
					global::App.Editor.Events.DotRegistry.PublishDot(this.TargetDot);
				} else {
					global::App.Editor.Events.DotRegistry.RemoveDotEverywhere(this.TargetDot);
					this.TargetDot.myIsLocalDot = true;
					global::App.Editor.Events.DotRegistry.PublishLocalDot(this.TargetDot);
				}

				// With no single entity selected there is no spot to update.
				global::App.Editor.Events.Entity selected = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity();
				global::App.Editor.Events.SerializerHolder serializer = selected != null ? selected.GetComponent<global::App.Editor.Events.SerializerHolder>(global::App.Editor.Events.SerializerHolder.TypeIndex) : null;
				if (serializer != null) {
					global::App.Cheats.CheatCommands.GetEditorSession().UpdateSpotForDot(global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity(), this.TargetDot);
				}

				// The reset button and text follow the global checkbox, as in ShowDot, where they
				// show only for registered dots. Dot types are saved and the HUD layout refreshed
				// before the spot colour is updated.
				this.Owner.resetButton.setActive(this.Owner.globalCheckbox.isChecked());
				this.Owner.resetText.setActive(this.Owner.globalCheckbox.isChecked());
				global::App.Editor.Events.DotRegistry.SaveDotTypes();
				global::App.Cheats.CheatCommands.GetEditorSession().editorHud.RefreshLayout();
				if (serializer != null) {
					global::App.Cheats.CheatCommands.GetEditorSession().updateSpotForDotColor(this.TargetDot);
				}
			}

			/// <summary>
			/// Does nothing unless a selected entity has a SerializerHolder and a registered dot
			/// with the same myId exists. In that case the registered position is copied onto this
			/// dot, and its spot and colour are refreshed.
			/// </summary>
			internal void ResetPosition(ni.game.based.ui.NIButtonBase button)
			{
				if (global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity() != null) {
					global::App.Editor.Events.SerializerHolder serializer = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity().GetComponent<global::App.Editor.Events.SerializerHolder>(global::App.Editor.Events.SerializerHolder.TypeIndex);
					if (serializer != null) {
						ni.game.spots.Dot registeredDot = global::App.Editor.Events.DotRegistry.GetRegisteredDot(this.TargetDot.myId);
						if (registeredDot != null) {
							this.TargetDot.myPosition = registeredDot.myPosition;
							global::App.Cheats.CheatCommands.GetEditorSession().UpdateSpotForDot(global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity(), this.TargetDot);
							global::App.Cheats.CheatCommands.GetEditorSession().updateSpotForDotColor(this.TargetDot);
						}
					}
				}
			}
		}
	}
}
