/*
 * Lists the selected entity's dots in a drop-down whose first item is a placeholder, so item i + 1
 * stands for dots[i]. Picking an item selects that dot in the editor session, and picking the
 * placeholder reselects the entity. DotSelectedEvent moves the highlight to match selections made
 * elsewhere.
 */
namespace App.DebugTools
{
	public class DotsListPanel : global::App.LevelEditor.ComponentPanelBase
	{
		private DropDownItemList dotsList;
		private System.Collections.Generic.List<ni.game.spots.Dot> dots;
		private static readonly ni.utils.str.Str windowPath = ni.utils.str.Str.create("Data/windows/EditorDotsListPanel");
		private static readonly ni.utils.str.Str selectDotItem = ni.utils.str.Str.create("<< Select dot >>");
		public DotsListPanel()
		: base()
		{
		}

		protected override void onCreated()
		{
			// ComponentName and the window are set before base.onCreated, which names the folded
			// panel after ComponentName and sizes it from the window's width.
			this.ComponentName = "DotsComponent";
			this.Window = global::App.Jobs.GameContext.Windows.createAsControl<ni.ui.UIWindowBaseObject>("DotsListPanel");
			this.Window.loadFromFile(windowPath);
			this.addChild(this.Window, new UnityEngine.Vector3(), false);
			base.onCreated();
			this.dotsList = this.getChildByName<DropDownItemList>("DotsList");
			this.dotsList.setOnSelectItemDelegate(new ni.game.based.ui.NIDropDownList.OnSelectItemDelegate(this.OnSelectItem));
			this.listenEvents<ni.game.spots.DotSelectedEvent>(new ni.events.EventCallback<ni.game.spots.DotSelectedEvent>(this.OnDotSelected));
		}

		public void RefreshDots(System.Collections.Generic.List<ni.game.spots.Dot> newDots)
		{
			// A folded panel returns before storing newDots, so the list and dots keep their
			// earlier contents.
			if (this.UpdateFoldState()) {
				return;
			}

			this.dots = newDots;
			System.Collections.Generic.List<ni.utils.str.Str> items = new System.Collections.Generic.List<ni.utils.str.Str>();
			items.Add(selectDotItem);
			for (int j = 0; j < newDots.Count; j++) {
				// Each label is the data, an optional (hidden) mark and the id, so an invisible
				// dot with data A and id 7 reads A (hidden) id#7.
				items.Add(ni.utils.str.Str.create(newDots[j].myData + (newDots[j].myIsVisibleInEditor ? string.Empty : " (hidden)") + " id#" + newDots[j].myId));
			}

			this.dotsList.initialize(items);
			ni.game.spots.Dot selectedDot = global::App.Cheats.CheatCommands.GetEditorSession().selectedDot;

			// A selected dot that is missing from the list leaves whatever index initialize chose.
			if (selectedDot != null) {
				int index = this.dots.IndexOf(selectedDot);
				if (index != -1) {
					this.dotsList.setSelectedItemIndex(index + 1);
				}
			} else {
				this.dotsList.setSelectedItemIndex(0);
			}
		}

		private void OnSelectItem()
		{
			global::App.Editor.Events.Entity selected = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity();
			if (selected != null) {
				int selectedIndex = this.dotsList.getSelectedItemIndex();
				if (selectedIndex > 0) {
					ni.game.spots.Dot dot = this.dots[selectedIndex - 1];
					global::App.Cheats.CheatCommands.GetEditorSession().SelectDot(dot);
				} else {
					global::App.Cheats.CheatCommands.GetEditorSession().SelectEntity(selected);
				}
			}
		}

		private void OnDotSelected(ni.game.spots.DotSelectedEvent selectedEvent)
		{
			if (this.dots != null) {
				int index = this.dots.IndexOf(selectedEvent.dot);
				if (index != -1) {
					this.dotsList.setSelectedItemIndex(index + 1);
				}
			}
		}
	}
}
