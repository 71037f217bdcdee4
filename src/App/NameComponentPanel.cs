/*
 * Edits the EntityNameIndex component: a name and a target name, shown in two edit boxes. Bind
 * copies both values from the given entity into the boxes. The edit handlers are static, though.
 * They ignore the bound entity and write to whatever entity the editor session has selected when
 * the text changes. Input is trimmed before it is stored.
 */
using ni.ui;
using ni.game.based.ui;
using ni.utils.str;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;

namespace App
{
	namespace DebugTools
	{
        public class NameComponentPanel:ComponentPanelBase
        {
            private static Str              ARCH    =   Str.create("Data/Windows/EditorNameComponentPanel");
            
            private NIEditBox           nameInputField;
            private NIEditBox             nameLocaleInputField;
            
            public                          NameComponentPanel()                                                                {}
            protected override void         onCreated()
            {
                ComponentName   =   "NameComponent";
                Window          =   GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
                Window.loadFromFile(ARCH);
                addChild(Window);
                base.onCreated();
                nameInputField          =   getChildByName<NIEditBox>("NameInputField");
                nameInputField.setOnValueChangeDelegate(onNameInputFieldValue);
                
                nameLocaleInputField    =   getChildByName<NIEditBox>("NameLocaleInputField");
                nameLocaleInputField.setOnValueChangeDelegate(onDescriptionLocaleInputFieldValue);
            }
            
            public  bool                    Bind(EntityBase e)
            {
                // Reports true when folded without filling the boxes. Otherwise it returns true
                // only if the entity has an EntityNameIndex.
                if(UpdateFoldState())     return true;
                
                EntityNameIndex c   =   e.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                if(c!=null)
                {
                    // Passes true when filling the boxes.
                    nameInputField.setValue(c.Name.String,true);
                    nameLocaleInputField.setValue(c.TargetName.String,true);
                    return true;
                }
                return false;
            }
            
            private static void             onNameInputFieldValue(string text)
            {
                Entity entity=CheatCommands.GetEditorSession().GetSelectedEntity();
                if(entity!=null)
                {
                    EntityNameIndex c   =   entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                    // The name is set through BindEntity with the entity, not by direct
                    // assignment. Surrounding spaces are trimmed, so "  Door " becomes "Door".
                    if(c!=null)            c.BindEntity(entity,Str.create(text.Trim()));
                }
                // The HUD descriptor indicators are refreshed even when no entity is selected.
                CheatCommands.GetEditorSession().editorHud.updateDescriptorIndicators();
            }
            
            private static void             onDescriptionLocaleInputFieldValue(string text)
            {
                EntityBase entity=CheatCommands.GetEditorSession().GetSelectedEntity();
                if(entity!=null)
                {
                    EntityNameIndex c   =   entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                    // The target name is assigned directly, and no HUD refresh follows.
                    if(c!=null)            c.TargetName    =   Str.create(text.Trim());
                }
            }
        }
    }
}
