/*
 * One row of a dot list: a checkbox, move-up and move-down buttons, and a label bound to a Str
 * value. The row exposes its controls through getters so that owners can attach their own
 * handlers. SetValue keeps the stored value and the shown text in step.
 */
using App.DebugTools;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.utils.str;
using UnityEngine;

namespace App.Editor.Checkboxes
{
	public class DotListRow : WeightedPanel
	{
		private NICheckbox itemCheckbox;
		private NIButton upButton;
		private NIButton downButton;
		private TextObjectTMP itemText;
		private Str value;

		protected override void onCreated()
		{
			itemCheckbox = getChildByName<NICheckbox>( "Item" );
			upButton = getChildByName<NIButton>( "ButtonUp" );
			downButton = getChildByName<NIButton>( "ButtonDown" );
			itemText = getChildByName<TextObjectTMP>( "ItemText" );
		}

		public bool IsItemChecked()
		{
			return itemCheckbox.isChecked();
		}

		public void SetItemChecked( bool isChecked )
		{
			itemCheckbox.setChecked( isChecked );
		}

		public NICheckbox GetItemCheckbox()
		{
			return itemCheckbox;
		}

		public NIButton GetMoveUpButton()
		{
			return upButton;
		}

		public NIButton GetMoveDownButton()
		{
			return downButton;
		}

		public void SetValue( Str newValue )
		{
			value = newValue;
			itemText.setText( value.String );
		}

		public Str GetValue()
		{
			return value;
		}

		/// <summary>
		/// Read-only mode disables the checkbox and both move buttons, and leaves the label as it
		/// is.
		/// </summary>
		public void SetReadOnly( bool readOnly )
		{
			itemCheckbox.setEnabled( !readOnly );
			downButton.setEnabled( !readOnly );
			upButton.setEnabled( !readOnly );
		}
	}
}
