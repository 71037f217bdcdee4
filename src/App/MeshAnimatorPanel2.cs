/*
 * Edits one MeshAnimator instance: its current sequence, camera index, current-sequence FPS and
 * three flags. onCreated loads the layout, finds the controls and registers handlers once. Every
 * handler acts on the meshAnimator field, so binding another animator redirects them and a null
 * field makes them do nothing. BindAnimator copies the animator's state into the controls. A
 * sequence change also fires SequenceChangedEvent so other parts of the editor can react.
 */
using ni.ui;
using ni.game.based.ui;
using ni.utils.str;
using ni.animation.mesh;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;

namespace App
{
	namespace DebugTools
	{
        public class MeshAnimatorPanel2:ComponentPanelBase
        {
            private static Str              ARCH    =   Str.create("Data/Windows/EditorMeshAnimatorComponentPanel");
            
            private NIDropDownList          meshAnimatorSequenceList;
            private NISpinControl           orientationSpinControl;
            private NISpinControl           fpsSpinControl;
            private NICheckbox              useAlphaWithColliderCheckbox;
            private NICheckbox              enableAtRuntimeCheckbox;
            private NICheckbox              stopAnimationCheckbox;
            
            private MeshAnimator             meshAnimator;
            
            public                          MeshAnimatorPanel2()                                          {}
            protected override void         onCreated()
            {
                ComponentName   =   "MeshAnimatorComponent";
                Window          =   GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
                Window.loadFromFile(ARCH);
                addChild(Window);
                base.onCreated();
                meshAnimatorSequenceList           =    getChildByName<NIDropDownList>("MeshAnimatorSequenceList");
                orientationSpinControl              =    getChildByName<NISpinControl>("OrientationSpinControl");
                fpsSpinControl                      =    getChildByName<NISpinControl>("FpsSpinControl");
                useAlphaWithColliderCheckbox        =    getChildByName<NICheckbox>("UseAlphaWithColliderCheckbox");
                enableAtRuntimeCheckbox             =    getChildByName<NICheckbox>("EnableAtRuntimeCheckbox");
                stopAnimationCheckbox               =    getChildByName<NICheckbox>("StopAnimationCheckbox");
                
                // Handlers are registered once here, not in BindAnimator. That is why they read
                // the field rather than capture an animator.
                meshAnimatorSequenceList.setOnSelectItemDelegate(onMeshAnimatorSequenceListSelect);
                orientationSpinControl.setOnValueChangeDelegate(onOrientationSpinControlValueChange);
                fpsSpinControl.setOnValueChangeDelegate(onFpsSpinControlValueChange);
                useAlphaWithColliderCheckbox.addListener(onUseAlphaWithColliderCheckboxValueChange);
                enableAtRuntimeCheckbox.addListener(onEnableAtRuntimeCheckboxValueChange);
                stopAnimationCheckbox.addListener(onStopAnimationCheckboxValueChange);
            }
            
            public override void reset()
            {
                base.reset();
                // Clearing the field turns every handler into a no-op until the next bind.
                meshAnimator=null;
            }
            
            /// <summary>
            /// Returns false when the entity has no MeshAnimationState. Otherwise the result comes
            /// from BindAnimator.
            /// </summary>
            public  bool                    TryBindEntity(EntityBase e)
            {
                MeshAnimationState c   =   e.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                if(c!=null)            return BindAnimator(c.meshAnimator);
                return false;
            }
            
            public  bool                     BindAnimator(MeshAnimator anim)                {
                                                                // The field is set before the fold check, so even
                                                                // when the panel reports folded, later control
                                                                // events go to this animator.
                                                                meshAnimator                =   anim;
                                                                // Returns true when folded without filling any
                                                                // control. A null animator returns false.
                                                                if(UpdateFoldState())     return true;
                                                                
                                                                if(anim!=null)
                                                                {
                                                                    meshAnimatorSequenceList.initialize(anim.getSequences());
                                                                    // The list is rebuilt from the animator's sequences,
                                                                    // then set to its current index, so the shown
                                                                    // selection matches the playing sequence.
                                                                    meshAnimatorSequenceList.setSelectedItemIndex(anim.getCurrentSequenceIndex());
                                                                    fillOrientationSpinnerControl(anim);
                                                                    fpsSpinControl.setValue(anim.getCurrentSequenceFPS(),false);
                                                                    useAlphaWithColliderCheckbox.setChecked(anim.useAlphaWithCollider);
                                                                    enableAtRuntimeCheckbox.setChecked(anim.enableAtRuntime);
                                                                    stopAnimationCheckbox.setChecked(anim.stopAnimation);
                                                                    return true;
                                                                }
                                                                return false;
                                                            }
            
            private void                    fillOrientationSpinnerControl(MeshAnimator anim)
            {
                // Does nothing when either the animator or the spinner is missing. It is called
                // after a sequence change so the spinner shows the camera index the animator
                // reports at that moment.
                if(anim!=null && orientationSpinControl!=null)  orientationSpinControl.setValue(anim.getCameraIndex(),true);
            }
            
            private void                    onMeshAnimatorSequenceListSelect()
            {
                if(meshAnimator!=null)
                {
                    // Only the list index is passed on, so list order must match the animator's
                    // sequence order. Both come from getSequences in BindAnimator.
                    meshAnimator.setSequence(meshAnimatorSequenceList.getSelectedItemIndex(),false);
                    fillOrientationSpinnerControl(meshAnimator);
                    GameContext.Events.fireEvent(new SequenceChangedEvent());
                }
            }
            
            private void                    onOrientationSpinControlValueChange(float a)
            {
                // The spinner float is truncated to an int camera index, so 2.7 becomes 2.
                if(meshAnimator!=null)   meshAnimator.setCameraIndex((int)a);
            }
            
            private void                    onFpsSpinControlValueChange(float a)
            {
                if(meshAnimator!=null)
                {
                    MeshAnimator anim   =   meshAnimator;
                    // This test relies on MeshAnimator's implicit conversion to bool, not on a
                    // reference comparison.
                    if(anim)    anim.setCurrentSequenceFPS((int)a);
                }
            }
            
            private void                    onUseAlphaWithColliderCheckboxValueChange(NIButtonBase checkbox)
            {
                if(meshAnimator!=null)   meshAnimator.useAlphaWithCollider   =   useAlphaWithColliderCheckbox.isChecked();
            }
            
            private void                    onEnableAtRuntimeCheckboxValueChange(NIButtonBase checkbox)
            {
                if(meshAnimator!=null)   meshAnimator.enableAtRuntime   =   enableAtRuntimeCheckbox.isChecked();
            }
            
            private void                    onStopAnimationCheckboxValueChange(NIButtonBase checkbox)
            {
                if(meshAnimator!=null)
                {
                    // Besides storing the flag, the handler drives the StopHandlerComponent on the
                    // animator's entity. Checking the box stops with no callback, and unchecking
                    // it plays again.
                    meshAnimator.stopAnimation  =   stopAnimationCheckbox.isChecked();
                    StopHandlerComponent g               =   meshAnimator.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                    if(stopAnimationCheckbox.isChecked())   g.StopWithCallback(null);
                    else                                    g.Play();
                }
            }
        }
    }
}
