/*
 * Reuses button input as a checkbox: each press toggles myChecked, and the shown frame is the
 * button state plus 4 when checked. For example, a state value of 2 shows frame 2 unchecked and
 * frame 6 checked. Sounds fall back to the checkbox defaults.
 */
using Alignments;
using App.Cheats;
using App.Jobs;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based.ui
{
	[ExecuteInEditMode]
    public class NICheckboxMesh : NIButtonBaseMesh
	{
		public DropDownNameList CheckboxSkin = new DropDownNameList("CheckboxSkinEnum");
		private bool myChecked;

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
	        base._unSerializeImpl(serializer, false);
	        
	        // Checkboxes default to no repeat-click blocking, overriding the base default of true.
	        myBlockRepeatedClick = serializer.getBool("myBlockRepeatedClick", false);
	        
	        if (callOnCreate)
	        {
		        onCreated();
	        }

	        // Runs after onCreated and needs a loaded mesh, because getCollider goes through the
	        // animator.
	        registerHoverCollider(getCollider());
        }

        protected int _getCurrentState()
        {
	        int state = (int)getCurrentState();

	        // A negative state value is clamped to frame 0.
	        if (state < 0)
		        state = 0;

	        if (myChecked)
		        state += 4;

	        return state;
        }

        protected override void onBeforeClick()
        {
	        // The toggle happens on press; the click job still follows on release.
	        setChecked(!myChecked);
			if (!Str.isNullOrEmpty(myClickSound))
			{
				GameContext.SceneRouter.playSound(myClickSound);
			}
			else
			{
				GameContext.SceneRouter.playSound(AppConfig2.GetDefaultCheckboxClickSound());
			}
		}

        protected override void onSetState(NIButtonStates previousState, NIButtonStates currentState)
        {
	        updateSprite();
        }

        private void updateSprite()
        {
	        // Calls the animator directly, so a mesh must be loaded first.
	        myMeshAnimator.setFrame(_getCurrentState());
        }

        public void setChecked(bool isChecked)
        {
	        myChecked = isChecked;
	        updateSprite();
        }

        public bool isChecked()
        {
	        return myChecked;
        }

        /// <summary>
        /// Lists the .png names, without extensions, in the resources ui/checkboxes folder.
        /// Directory.GetFiles throws when that folder is missing.
        /// </summary>
        public static string[] getCheckboxSkinNames()
        {
            var dir = ResourcePaths.getResourcesDirectory() + "/ui/checkboxes/";
            var files = System.IO.Directory.GetFiles(dir, "*.png");
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = System.IO.Path.GetFileNameWithoutExtension(files[i]);
            }
            
            return files;
        }

        protected override void onHoverEnter()
        {
	        base.onHoverEnter();

	        if (!Str.isNullOrEmpty(myHoverSound))
	        {
		        GameContext.SceneRouter.playSound(myHoverSound);
	        }
	        else
	        {
		        GameContext.SceneRouter.playSound(AppConfig2.GetDefaultCheckboxHoverSound());
	        }
        }
    }
}
