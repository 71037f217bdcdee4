/*
 * Edits the global, per-object-type settings of a mesh animator kept in AnimatorRegistry: a frame
 * rate for each sequence and a category. Bind fills the FPS spinner, the category list and the
 * sequence list from the registry and the animator. It also registers delegates that write edits
 * back. FPS edits go both to the registry and, through fillFrameSpin, to every live animator of
 * the same object type in the level. Registry changes are only saved when apply or ResetToDefaults
 * runs. The animator's name serves as the registry key throughout.
 */
using System.Collections.Generic;
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using ni.animation;
using ni.animation.mesh;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;

namespace App
{
	namespace DebugTools
	{
        public class MeshAnimatorGlobalsPanel:ComponentPanelBase
        {
            private static Str              ARCH    =   Str.create("Data/Windows/EditorMeshAnimatorGlobalProperties");
            
            private NISpinControl       fpsSpin;
            private NIDropDownList      moveToCategoryDropDownList;
            private NIDropDownList      sequenceDropDownList;
            
            /// <summary>
            /// Set by Bind. The FPS and category delegates read this field when they fire, so a
            /// later Bind redirects delegates that were registered earlier.
            /// </summary>
            private MeshAnimator         meshAnimator;
            
            public                          MeshAnimatorGlobalsPanel()                                          {}
            protected override void         onCreated()
            {
                ComponentName="MeshAnimatorGlobals";
                Window=GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
                Window.loadFromFile(ARCH);
                addChild(Window);
                base.onCreated();
                fpsSpin                     =   getChildByName<NISpinControl>("FPSSpin");
                moveToCategoryDropDownList  =   getChildByName<NIDropDownList>("MoveToCategoryDropDownList");
                sequenceDropDownList        =   getChildByName<NIDropDownList>("SequenceDropDownList");
            }
            
            public void                     Bind(MeshAnimationState c)
            {
                // When UpdateFoldState reports true, Bind returns before touching the animator or
                // any control. Controls keep whatever they last showed.
                if(UpdateFoldState())     return ;
                
                meshAnimator        =   c.meshAnimator;
                
                // The registry is keyed by animator name plus current sequence name. A result of
                // -1 means no entry exists, and the spinner then shows 30. A stored 24 shows as
                // 24.
                int fps=AnimatorRegistry.getFPSFromRegistry(meshAnimator.getName().String, meshAnimator.getCurrentSequenceName(false).String);
                if(fps==-1) fpsSpin.setValue(30,false);
                else        fpsSpin.setValue(fps,false);
                // Each change is pushed to all matching animators in the level and then recorded
                // in the registry. The spinner float is truncated, so 24.9 becomes 24.
                fpsSpin.setOnValueChangeDelegate    (delegate(float f){
                                                        fillFrameSpin(meshAnimator.getName(), meshAnimator.getCurrentSequenceName(false), (int)f);
                                                        AnimatorRegistry.setFPSToRegistry(meshAnimator.getName().String, meshAnimator.getCurrentSequenceName(false).String, (int)f);
                                                    });
                
                moveToCategoryDropDownList.initialize(AnimatorRegistry.getCategories());
                // The category is looked up by animator name and turned into a Str, so the list
                // shows the object's current registry category.
                moveToCategoryDropDownList.setSelectedItem(Str.create(AnimatorRegistry.getCategory(meshAnimator.getName())));
                moveToCategoryDropDownList.setOnSelectItemDelegate  (delegate(){
                                                                        AnimatorRegistry.setObjectCategoryToRegistry(meshAnimator.getName().String,moveToCategoryDropDownList.getSelectedItem().String);
                                                                    });
                
                sequenceDropDownList.initialize(meshAnimator.getSequences());
                // Unlike the field, this local is fixed at bind time. The FPS refresh in the
                // delegate below reads the sequence rate from the animator bound by this call.
                MeshAnimator animator   =   meshAnimator;
                if(animator!=null)
                {
                    sequenceDropDownList.setOnSelectItemDelegate  (delegate(){
                                                                            meshAnimator.setSequence(sequenceDropDownList.getSelectedItemIndex(),false);
                                                                            // Passes true here, where the initial fill above
                                                                            // passes false.
                                                                            fpsSpin.setValue(animator.getCurrentSequenceFPS(),true);
                                                                        });
                    sequenceDropDownList.setSelectedItemIndex(animator.getCurrentSequenceIndex());
                }
            }
            
            public override void            apply()
            {
                // Writes the in-memory registry to storage. Edits from the delegates stay in
                // memory until this runs.
                AnimatorRegistry.saveRegistry();
            }
            
            /// <summary>
            /// Walks every layer from 0 up to AppConfig2.GetLayersNumber() minus one and every
            /// entity on each layer. It changes only entities whose serializer object type equals
            /// objectType and that carry a MeshAnimationState. Those animators get fps for the
            /// named sequence. With matching entities on layers 0 and 2, both are updated.
            /// </summary>
            private void                    fillFrameSpin(Str objectType, Str sequence, int fps)
            {
                // The cast through object yields null when the current level object is not an
                // EELevelObject, and then nothing is changed.
                EELevelObject level     =   (object)LevelObject.getLevelObject() as EELevelObject;
                if(level!=null)
                {
                    for(int j=0;j<AppConfig2.GetLayersNumber();j++)
                    {
                        // all the mesh animators of the same object type get the new sequence speed
                        List<Entity> entities    =   level.getEntities(j);
                        for(int i=0;i<entities.Count;i++)
                        {
                            EntityBase e=entities[i];
                            SerializerHolder c           =   e.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex);
                            if(c!=null && objectType == c.serializer.getObjectType() && e.HasEntityComponent(MeshAnimationState.TypeIndex))
                            {
                                MeshAnimator anim    =   e.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex).meshAnimator;
                                if(anim!=null)
                                {
                                    anim.setSequenceFPS(sequence,fps);
                                }
                            }
                        }
                    }
                }
            }
            
            /// <summary>
            /// Writes 30 as the FPS for every sequence of the bound animator, drops its category
            /// entry and saves at once. Live animators and the panel's controls are left as they
            /// are.
            /// </summary>
            public void                     ResetToDefaults()
            {
                ActionList<Str> sequences   =   meshAnimator.getSequences();
                for(int i=0;i<sequences.GetCount();i++)
                {
                    AnimatorRegistry.setFPSToRegistry(meshAnimator.getName().String, sequences.GetAt(i).String, 30);
                }
                AnimatorRegistry.removeObjectCategoryFromRegistry(meshAnimator.getName().String);
                AnimatorRegistry.saveRegistry();
            }
        }
    }
}
