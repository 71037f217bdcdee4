/*
 * Edits the X and Y scale stored in the ObjectSelector registry entry named by SetSelector, and
 * mirrors each value onto the selected entity's EntityTagger. Spinner delegates update both the
 * registry item and the component. apply, or ResetAndSave, writes the registry to storage.
 * ResetToDefault needs SetSelector to have run first, because it finds the entry through the
 * stored name.
 */
using ni.ui;
using ni.game.based.ui;
using ni.game.logic;
using ni.utils.str;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;

namespace App
{
	namespace DebugTools
	{
		public class ObjectSelectorGlobalsPanel:ComponentPanelBase
		{
			private static Str ARCH=Str.create("Data/Windows/EditorObjectSelectorGlobalProperties");
			private NISpinControl     scaleXSpin;
			private NISpinControl     scaleYSpin;

			/// <summary>
			/// The registry entry name from the last SetSelector call. ResetToDefault uses it to
			/// find the entry again.
			/// </summary>
			private Str                     setName;
			
			public ObjectSelectorGlobalsPanel(){}
			protected override void         onCreated()
			{
				ComponentName   =   "ObjectSelectorPanelGlobals";
				Window          =   GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
				Window.loadFromFile(ARCH);
				addChild(Window);
				base.onCreated();
				scaleXSpin          =   getChildByName<NISpinControl>("ScaleXSpin");
				scaleYSpin          =   getChildByName<NISpinControl>("ScaleYSpin");
			}
			
			public void                     SetSelector(Str n)
			{
				if(UpdateFoldState())     return ;
				setName                 =   n;
				ObjectSelectorRegistryItem i    =   ObjectSelector.getObjectSelectorRegistryItem(setName);
				
				// Looked up once here. The delegates below capture this component and the registry
				// item i, so they keep editing them even if the selection later changes.
				EntityTagger c               =   getObjectSelectorScaleComponent();
				
				// The registry scale is pushed onto the component before the spinners are filled,
				// so the entity matches the registry as soon as the selector is set.
				if(c!=null)             c.SetXScale(i.ScaleX);
				if(c!=null)             c.SetYScale(i.ScaleY);
				scaleXSpin.setValue(i.ScaleX,false);
				scaleXSpin.setOnValueChangeDelegate(delegate(float p){
					i.ScaleX=p;
					if(c!=null)             c.SetXScale(p);
				});
				scaleYSpin.setValue(i.ScaleY,false);
				scaleYSpin.setOnValueChangeDelegate(delegate(float p){
					i.ScaleY                 =       p;
					if(c!=null)             c.SetYScale(p);
				});
			}
			
			private EntityTagger            getObjectSelectorScaleComponent()
			{
				EntityBase entity=CheatCommands.GetEditorSession().GetSelectedEntity();
				if(entity!=null)
				{
					return entity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
				}
				return null;
			}
			
			public override void            apply()
			{
				ObjectSelector.saveRegistry();
			}
			
			public void                     ResetToDefault()
			{
				// Scale 1 is written only to the component when one is selected. The registry item
				// returns to its own defaults through setDefault. The spinners are not refreshed
				// and nothing is saved here.
				EntityTagger c                      =   getObjectSelectorScaleComponent();
				if(c!=null)                 c.SetXScale(1);
				if(c!=null)                 c.SetYScale(1);
				ObjectSelectorRegistryItem i        =   ObjectSelector.getObjectSelectorRegistryItem(setName);
				i.setDefault();
			}
			
			/// <summary>
			/// Resets the scale and the registry entry, and saves.
			/// </summary>
			public void                     ResetAndSave()
			{
				ResetToDefault();
				ObjectSelector.saveRegistry();
			}
		}
	}
}
