/*
 * A single list row with three checkboxes and a text label. As a WeightedPanel, its weight can be
 * summed into a parent's layout total. onCreated finds the controls by name in the row's layout,
 * and each accessor passes straight through to one of those controls. Callers must therefore wait
 * until onCreated has run, or every accessor fails on a null control. The row keeps the Str it was
 * last given so callers can read back which data it shows.
 */
using ni.game.based.ui;
using ni.game.based.text;
using ni.utils.str;
using App.DebugTools;

namespace App
{
    namespace Editor
    {
        namespace Checkboxes
        {
            public class ItemRowPanel:WeightedPanel
            {
                private NICheckbox      checkBox;
                private NICheckbox      checkBox2;
                private NICheckbox      checkBoxDropdown;
                private TextObjectTMP   itemText;
                
                /// <summary>
                /// Holds the last Str passed to SetText. It stays null until SetText is first
                /// called, so GetText returns null before then.
                /// </summary>
                private Str             data;
                public ItemRowPanel(){
                }
                
                protected override void onCreated()          {
                    checkBox            =   getChildByName<NICheckbox>("Item");
                    checkBox2           =   getChildByName<NICheckbox>("SelectCheckbox");
                    checkBoxDropdown    =   getChildByName<NICheckbox>("DropdownCheck");
                    itemText            =   getChildByName<TextObjectTMP>("ItemText");
                }
                
                public bool                 IsItemChecked()             {return checkBox.isChecked();}
                public void                 SetItemChecked(bool value)  {checkBox.setChecked(value);}
                public bool                 IsSelectChecked()           {return checkBox2.isChecked();}
                public void                 SetSelectChecked(bool value) {checkBox2.setChecked(value);}
                public bool                 IsDropdownChecked()         {return checkBoxDropdown.isChecked();}
                public void                 SetDropdownChecked(bool value) {checkBoxDropdown.setChecked(value);}
                public NICheckbox           GetItemCheckbox()           {return checkBox;}
                public NICheckbox           GetSelectCheckbox()         {return checkBox2;}
                public NICheckbox           GetDropdownCheckbox()       {return checkBoxDropdown;}
                /// <summary>
                /// Stores the Str itself, not a copy of its text, and shows its String value. An
                /// empty string goes in the label call's second argument.
                /// </summary>
                public void                 SetText(Str d)              {data=d; itemText.setText(data.String, string.Empty);}
                public Str                  GetText()                   {return data;}
            }
        }
    }
}
