/*
 * Edits which layer the selected entity belongs to through one spin control, capped at the
 * configured number of layers minus one. SyncFromSpot loads the entity's LayerComponent into the
 * spin. A change moves the selected entity to the new layer through a static handler.
 */
namespace App.DebugTools
{
	public class LayerComponentPanel : global::App.LevelEditor.ComponentPanelBase
	{
		private ni.game.based.ui.NISpinControl layerSpin;
		private static readonly ni.utils.str.Str windowPath = ni.utils.str.Str.create("Data/windows/EditorLayerComponentPanel");
		private static ni.game.based.ui.NISpinControl.OnValueChangeDelegate layerChangedHandler;
		public LayerComponentPanel()
		: base()
		{
		}

		protected override void onCreated()
		{
			this.ComponentName = "LayerComponent";
			this.Window = global::App.Jobs.GameContext.Windows.createAsControl<ni.ui.UIWindowBaseObject>(this.ComponentName);
			this.Window.loadFromFile(windowPath);
			this.addChild(this.Window, new UnityEngine.Vector3(), false);
			base.onCreated();
			this.layerSpin = this.getChildByName<ni.game.based.ui.NISpinControl>("LayerSpinControl");
			// Layers count from zero, so 4 configured layers allow 0 to 3.
			this.layerSpin.setMaxValue(global::Alignments.AppConfig2.GetLayersNumber() - 1);
			this.layerSpin.setOnValueChangeDelegate(layerChangedHandler != null ? layerChangedHandler : (layerChangedHandler = new ni.game.based.ui.NISpinControl.OnValueChangeDelegate(LayerComponentPanel.OnLayerChanged)));
		}

		public bool SyncFromSpot(global::App.Cheats.EntityBase spot)
		{
			// Same contract as LabelComponentPanel: true when folded or when a LayerComponent was
			// found.
			if (this.UpdateFoldState()) {
				return true;
			}

			global::Serialization.Values.LayerComponent layerComponent = spot.GetComponent<global::Serialization.Values.LayerComponent>(global::Serialization.Values.LayerComponent.TypeIndex);
			if (layerComponent != null) {
				this.layerSpin.setValue(layerComponent.layerNumber, false);
				return true;
			}

			return false;
		}

		private static void OnLayerChanged(float value)
		{
			// The spin's float is cast to int, which truncates, so 2.9 becomes 2.
			int layer = (int)value;
			global::App.Cheats.EntityBase selected = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity();
			// The session's current layer changes first and then the entity is moved. Its frozen
			// and visible state is taken from the target layer, and z order is recomputed last.
			global::App.Cheats.CheatCommands.GetEditorSession().SetCurrentLayer(layer, true);
			ni.game.based.EELevelObject levelObject = ni.game.based.LevelObject.getLevelObject() as ni.game.based.EELevelObject;
			levelObject.changeEntityLayer(layer, selected);
			global::App.Cheats.CheatCommands.GetEditorSession().SetEntityFrozen(selected, global::App.Cheats.CheatCommands.GetEditorSession().IsLayerFrozen(layer));
			global::App.Cheats.CheatCommands.GetEditorSession().SetEntityVisible(selected, global::App.Cheats.CheatCommands.GetEditorSession().IsLayerVisible(layer));
			levelObject.updateZOrder();
		}
	}
}
