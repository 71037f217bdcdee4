using System.Collections.Generic;
using App.Cheats;
using App.Editor.Checkboxes;
using App.Editor.Events;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.LevelEditor
{
	/// <summary>
	/// The composite's parts in their depth order, one row each: the row's Item checkbox selects
	/// the part (with Shift it is added to or taken from the selection), ButtonUp and ButtonDown
	/// move it one place in the order, and the depths follow the new order.
	/// </summary>
	public class PartList : UIWindowBase
	{
		private static readonly Str rowPath = Str.create("Data/Windows/MAEditorComponents/PartListRow");

		private readonly List<DotListRow> rows = new List<DotListRow>();

		/// <summary>
		/// Builds the rows again from the part order.
		/// </summary>
		public void UpdateInfo()
		{
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].destroy();
			}
			rows.Clear();
			List<Str> partNames = CheatCommands.GetDebugSession().GetPartNames();
			float y = 0f;
			for (int i = 0; i < partNames.Count; i++)
			{
				DotListRow row = CreateRow(partNames[i]);
				row.transform.localPosition = new Vector3(0f, y, -0.1f);
				y -= row.getWindowSize().y;
				rows.Add(row);
			}
			UpdateMarks();
		}

		/// <summary>
		/// Puts the order back in line with the parts' depths, after frames moved them.
		/// </summary>
		public void updateItemOrder()
		{
			CheatCommands.GetDebugSession().SortPartsByDepth();
			UpdateInfo();
		}

		/// <summary>
		/// Ticks the row of the selected part.
		/// </summary>
		public void UpdateMarks()
		{
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			EntityBase selected = session.GetSelectedPart();
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].SetItemChecked(selected != null && session.FindPart(rows[i].GetValue()) == selected);
			}
		}

		private DotListRow CreateRow(Str partName)
		{
			DotListRow row = GameContext.Windows.createAsControl<DotListRow>("PartListRow");
			row.loadFromFile(rowPath);
			addChild(row, default(Vector3), false);
			row.SetValue(partName);
			row.GetItemCheckbox().addListener(delegate(NIButtonBase checkbox)
			{
				SelectPart(partName, row.IsItemChecked());
			});
			row.GetMoveUpButton().addListener(delegate(NIButtonBase button)
			{
				MovePart(partName, -1);
			});
			row.GetMoveDownButton().addListener(delegate(NIButtonBase button)
			{
				MovePart(partName, 1);
			});
			return row;
		}

		private void SelectPart(Str partName, bool isChecked)
		{
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			Entity part = session.FindPart(partName);
			if (part == null)
			{
				return;
			}
			if (!GameContext.Windows.isAnyShiftPressed())
			{
				session.SelectSingle(part);
			}
			else if (isChecked)
			{
				session.AddToSelection(part, true);
			}
			else
			{
				session.RemoveFromSelection(part, true);
			}
		}

		private void MovePart(Str partName, int step)
		{
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			List<Str> partNames = session.GetPartNames();
			int index = partNames.IndexOf(partName);
			int target = index + step;
			if (index == -1 || target < 0 || target >= partNames.Count)
			{
				return;
			}
			partNames[index] = partNames[target];
			partNames[target] = partName;
			session.updatePartsZ();
			UpdateInfo();
		}
	}
}
