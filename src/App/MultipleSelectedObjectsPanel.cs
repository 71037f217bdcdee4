/*
 * Sets the AnimatorRegistry category of several selected entities at once, keyed by the name of
 * each entity's base object. BindToSelection fills the category list and shows the shared category
 * when all selected entities agree, or a blank entry when they differ. It then registers a
 * delegate that writes the chosen category for each of them. apply and RemoveCategories save the
 * registry.
 */
using System.Collections.Generic;
using ni.ui;
using ni.game.based.ui;
using ni.utils.str;
using ni.animation;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;

namespace App
{
    namespace DebugTools
	{
        public class MultipleSelectedObjectsPanel:ComponentPanelBase
        {
            private static Str ARCH=Str.create("Data/Windows/EditorMultipleSelectedObjectsGlobalPanel");
            
            private NIDropDownList      moveToCategoryDropDownList;
            
            public                          MultipleSelectedObjectsPanel(){}
            protected override void         onCreated()
            {
                ComponentName   =   "MultipleSelectedPanel";
                Window          =   GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
                Window.loadFromFile(ARCH);
                addChild(Window);
                base.onCreated();
                moveToCategoryDropDownList  =   getChildByName<NIDropDownList>("MoveToCategoryDropDownList");
            }
            
            public void                     BindToSelection()
            {
                if(UpdateFoldState())     return ;
                moveToCategoryDropDownList.initialize(AnimatorRegistry.getCategories());
                // BindToSelection needs at least one selected entity, because the first one's
                // category below is the reference value.
                List<Entity> entities    =   CheatCommands.GetEditorSession().GetSelectedEntities();
                bool allTheSame     =   true;
                
                string category = AnimatorRegistry.getCategory(entities[0].GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject().getName());
                // The loop starts at 0, so the first entity is compared with itself, which always
                // matches. With categories A, A, B, it breaks at the third entity and the list
                // text is cleared.
                for (int i=0;i<entities.Count;i++)
                {
                    if(category != AnimatorRegistry.getCategory(entities[i].GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject().getName()))
                    {
                        allTheSame=false;
                        break;
                    }
                }
                if(allTheSame)
                {
                    moveToCategoryDropDownList.setSelectedItem(Str.create(category));
                }
                else {
                    moveToCategoryDropDownList.setDropdownText(string.Empty);
                }
                
                // The delegate captures the list fetched above. A later change of selection is
                // ignored until BindToSelection runs again.
                moveToCategoryDropDownList.setOnSelectItemDelegate  (delegate(){
                                                                        for (int i=0;i<entities.Count;i++)
                                                                        {
                                                                            AnimatorRegistry.setObjectCategoryToRegistry(entities[i].GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject().getName().String,moveToCategoryDropDownList.getSelectedItem().String);
                                                                        }
                                                                    });
            }
            
            public override void            apply()
            {
                AnimatorRegistry.saveRegistry();
            }
            
            public void                     RemoveCategories()
            {
                // Unlike the delegate, this fetches the selection at call time and saves right
                // away.
                List<Entity> entities    =   CheatCommands.GetEditorSession().GetSelectedEntities();
                for (int i=0;i<entities.Count;i++)  {
                    AnimatorRegistry.removeObjectCategoryFromRegistry(entities[i].GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject().getName().String);
                }
                AnimatorRegistry.saveRegistry();
            }
        }
    }
}
