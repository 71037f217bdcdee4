/*
 * Builds one row per layer once, with the layer count read from AppConfig2 at creation time. It
 * wires each row's three checkboxes to the editor session: visibility, current layer and frozen.
 * ClearAndReset rewrites each row's text and checks from the session and the level's entity
 * counts. It then lays the rows out downward from RowsTop, each row taking its own height.
 */
using System.Collections.Generic;
using Alignments;
using App.DebugTools;
using App.LevelEditor;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;
using Control = App.Cheats.CheatCommands;
using GameContext = App.Jobs.GameContext;

namespace App.Editor.Checkboxes
{
	/// <summary>
	/// Side window with one row per level layer: Item shows the layer, SelectCheckbox makes it the
	/// current one (new objects go there), DropdownCheck freezes it against clicks and drags.
	/// </summary>
	public class LayersWindow : AdditionalWindow
	{
		private static readonly Str rowPath = Str.create("Data/Windows/EditorLayerRow");
		private const float RowsTop = 4.3f;

		private readonly List<ItemRowPanel> rows = new List<ItemRowPanel>();

		protected override void onCreated()
		{
			base.onCreated();
			for (int layer = 0; layer < AppConfig2.GetLayersNumber(); layer++)
			{
				ItemRowPanel row = GameContext.Windows.createAsControl<ItemRowPanel>("EditorLayerRow" + layer);
				row.loadFromFile(rowPath);
				addChild(row, default(Vector3), false);
				// A per-iteration copy: the loop's own variable is shared by all closures, which
				// would all see the final layer count.
				int rowLayer = layer;
				row.GetItemCheckbox().addListener(delegate(NIButtonBase checkbox)
				{
					// The Item checkbox sets the layer's visibility from its new checked state.
					Control.GetEditorSession().SetLayerVisible(rowLayer, row.GetItemCheckbox().isChecked());
				});
				row.GetSelectCheckbox().addListener(delegate(NIButtonBase checkbox)
				{
					Control.GetEditorSession().SetCurrentLayer(rowLayer, true);
				});
				row.GetDropdownCheckbox().addListener(delegate(NIButtonBase checkbox)
				{
					Control.GetEditorSession().SetLayerFrozen(rowLayer, row.GetDropdownCheckbox().isChecked());
				});
				rows.Add(row);
			}
		}

		/// <summary>
		/// Shows every layer's state and object count, top row first.
		/// </summary>
		public override void ClearAndReset()
		{
			Clear();
			StackOffset = RowsTop;
			LevelEditor2 session = Control.GetEditorSession();
			EELevelObject level = LevelObject.getLevelObject() as EELevelObject;
			for (int layer = 0; layer < rows.Count; layer++)
			{
				ItemRowPanel row = rows[layer];
				// Without a level object, every layer shows 0 objects; otherwise a row reads, for
				// example, "Layer 2 (15)".
				int objectsCount = level != null ? level.getEntities(layer).Count : 0;
				row.SetText(Str.create("Layer " + layer + " (" + objectsCount + ")"));
				row.SetItemChecked(session.IsLayerVisible(layer));
				row.SetSelectChecked(session.GetCurrentLayer() == layer);
				row.SetDropdownChecked(session.IsLayerFrozen(layer));
				// Each row is placed at the current offset, which then drops by the row's height:
				// with a height of 0.5, the first row sits at 4.3 and the second at 3.8.
				row.transform.localPosition = new Vector3(0f, StackOffset, -0.1f);
				StackOffset -= row.getWindowSize().y;
			}
		}
	}
}
