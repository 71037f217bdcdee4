using System.Collections.Generic;
using Alignments;
using ni.ui;
using ni.utils.str;

namespace ni.game.based.ui
{
	/// <summary>
	/// A drop-down list from a window file: the "DropdownButton" shows the selected item in its
	/// "Text" child and opens or closes the list; the list is the item buttons "Item0", "Item1",
	/// ... (each with a "Text" child), of which one per item is shown. Picking an item selects it,
	/// closes the list and calls the select delegate; selecting from code does not.
	/// </summary>
	public class NIDropDownList : NIContainer
	{
		public delegate void OnSelectItemDelegate();

		public delegate void OnSetupItemButtonDelegate(int index, NIButton button);

		protected readonly List<NIButton> myDropdownListButtons = new List<NIButton>();

		private readonly List<Str> myItems = new List<Str>();
		private int mySelectedIndex = -1;
		private bool myReadOnly;
		private bool myIsOpened;
		private NIButton myDropdownButton;
		private OnSelectItemDelegate myOnSelectItemDelegate;
		private OnSetupItemButtonDelegate myOnSetupItemButtonDelegate;

		protected override void onCreated()
		{
			base.onCreated();
			myDropdownButton = getChildByName<NIButton>("DropdownButton");
			if (myDropdownButton != null)
			{
				myDropdownButton.addListener(delegate
				{
					if (!myReadOnly)
					{
						setOpened(!myIsOpened);
					}
				});
			}
			for (NIButton button = getChildByName<NIButton>("Item0"); button != null; button = getChildByName<NIButton>("Item" + myDropdownListButtons.Count))
			{
				int index = myDropdownListButtons.Count;
				button.addListener(delegate
				{
					setSelectedItemIndex(index);
					setOpened(false);
					if (myOnSelectItemDelegate != null)
					{
						myOnSelectItemDelegate();
					}
				});
				myDropdownListButtons.Add(button);
			}
			setOpened(false);
		}

		public void initialize(List<Str> items)
		{
			myItems.Clear();
			myItems.AddRange(items);
			refresh();
		}

		public void initialize(List<string> items)
		{
			myItems.Clear();
			for (int i = 0; i < items.Count; i++)
			{
				myItems.Add(Str.create(items[i]));
			}
			refresh();
		}

		public void initialize(ActionList<Str> items)
		{
			myItems.Clear();
			for (int i = 0; i < items.GetCount(); i++)
			{
				myItems.Add(items[i]);
			}
			refresh();
		}

		/// <summary>
		/// Shows one button per item, as far as there are buttons, and selects the first item.
		/// </summary>
		private void refresh()
		{
			for (int i = 0; i < myDropdownListButtons.Count; i++)
			{
				NIButton button = myDropdownListButtons[i];
				if (i < myItems.Count)
				{
					button.setTextAsIs("Text", myItems[i].String);
					if (myOnSetupItemButtonDelegate != null)
					{
						myOnSetupItemButtonDelegate(i, button);
					}
				}
			}
			setSelectedItemIndex(myItems.Count > 0 ? 0 : -1);
			setOpened(myIsOpened);
		}

		public Str getItem(int index)
		{
			return myItems[index];
		}

		public Str getSelectedItem()
		{
			return mySelectedIndex >= 0 ? myItems[mySelectedIndex] : Str.Empty;
		}

		public int getSelectedItemIndex()
		{
			return mySelectedIndex;
		}

		/// <summary>
		/// An item not in the list leaves the selection as it was.
		/// </summary>
		public void setSelectedItem(Str item)
		{
			int index = myItems.IndexOf(item);
			if (index >= 0)
			{
				setSelectedItemIndex(index);
			}
		}

		public void setSelectedItemIndex(int index)
		{
			mySelectedIndex = index;
			setDropdownText(index >= 0 && index < myItems.Count ? myItems[index].String : string.Empty);
		}

		public void setDropdownText(string text)
		{
			if (myDropdownButton != null)
			{
				myDropdownButton.setTextAsIs("Text", text);
			}
		}

		public void setOnSelectItemDelegate(OnSelectItemDelegate onSelectItemDelegate)
		{
			myOnSelectItemDelegate = onSelectItemDelegate;
		}

		public void setOnSetupItemButtonDelegate(OnSetupItemButtonDelegate onSetupItemButtonDelegate)
		{
			myOnSetupItemButtonDelegate = onSetupItemButtonDelegate;
		}

		/// <summary>
		/// A read-only list shows its selection but does not open.
		/// </summary>
		public void setReadOnly(bool readOnly)
		{
			myReadOnly = readOnly;
			if (readOnly)
			{
				setOpened(false);
			}
		}

		private void setOpened(bool isOpened)
		{
			myIsOpened = isOpened;
			for (int i = 0; i < myDropdownListButtons.Count; i++)
			{
				myDropdownListButtons[i].setActive(isOpened && i < myItems.Count);
			}
		}
	}
}
