/*
 * Edits the x and y scale of the selected entity's EntityTagger with two spin controls.
 * SyncFromSpot copies the tagger's current scales into the spins. Changes to either spin go
 * through static handlers that act on whatever entity the editor session has selected.
 */
namespace App.DebugTools
{
	public class LabelComponentPanel : global::App.LevelEditor.ComponentPanelBase
	{
		private ni.game.based.ui.NISpinControl scaleXSpin;
		private ni.game.based.ui.NISpinControl scaleYSpin;
		private static readonly ni.utils.str.Str windowPath = ni.utils.str.Str.create("Data/windows/EditorLabelComponentPanel");
		/// <summary>
		/// Cached in static fields, so every panel instance registers the same delegate, created on
		/// the first onCreated.
		/// </summary>
		private static ni.game.based.ui.NISpinControl.OnValueChangeDelegate scaleXChangedHandler;
		private static ni.game.based.ui.NISpinControl.OnValueChangeDelegate scaleYChangedHandler;
		public LabelComponentPanel()
		: base()
		{
		}

		protected override void onCreated()
		{
			this.ComponentName = "LabelComponent";
			this.Window = global::App.Jobs.GameContext.Windows.createAsControl<ni.ui.UIWindowBaseObject>(this.ComponentName);
			this.Window.loadFromFile(windowPath);
			this.addChild(this.Window, new UnityEngine.Vector3(), false);
			base.onCreated();
			this.scaleXSpin = this.getChildByName<ni.game.based.ui.NISpinControl>("ScaleXSpin");
            this.scaleXSpin.setOnValueChangeDelegate(scaleXChangedHandler != null ? scaleXChangedHandler : (scaleXChangedHandler = new ni.game.based.ui.NISpinControl.OnValueChangeDelegate(OnScaleXChanged)));
			this.scaleYSpin = this.getChildByName<ni.game.based.ui.NISpinControl>("ScaleYSpin");
			this.scaleYSpin.setOnValueChangeDelegate(scaleYChangedHandler != null ? scaleYChangedHandler : (scaleYChangedHandler = new ni.game.based.ui.NISpinControl.OnValueChangeDelegate(OnScaleYChanged)));
		}

		public bool SyncFromSpot(global::App.Cheats.EntityBase spot)
		{
			// Returns true when the panel is folded, without touching the spins, and also when a
			// tagger was found. False means the entity has no EntityTagger.
			if (this.UpdateFoldState()) {
				return true;
			}

			global::App.Editor.Events.EntityTagger tagger = spot.GetComponent<global::App.Editor.Events.EntityTagger>(global::App.Editor.Events.EntityTagger.TypeIndex);
			if (tagger != null) {
				this.scaleXSpin.setValue(tagger.GetXScale(), false);
				this.scaleYSpin.setValue(tagger.GetYScale(), false);
				// The tagger's onChanged runs only after both spins hold its values.
				if (tagger.onChanged != null) {
					tagger.onChanged();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Looks up the selection when the value changes, so the value goes to the entity selected
		/// now, not to the one last synced. Without an EntityTagger the change is dropped.
		/// </summary>
		private static void OnScaleXChanged(float value)
		{
			global::App.Cheats.EntityBase selected = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity();
			global::App.Editor.Events.EntityTagger tagger = selected.GetComponent<global::App.Editor.Events.EntityTagger>(global::App.Editor.Events.EntityTagger.TypeIndex);
			if (tagger != null) {
				tagger.SetXScale(value);
			}
		}

		private static void OnScaleYChanged(float value)
		{
			global::App.Cheats.EntityBase selected = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity();
			global::App.Editor.Events.EntityTagger tagger = selected.GetComponent<global::App.Editor.Events.EntityTagger>(global::App.Editor.Events.EntityTagger.TypeIndex);
			if (tagger != null) {
				tagger.SetYScale(value);
			}
		}
	}
}
