/*
 * Gives the base button its look. Each state change shows the mesh frame numbered by the state and
 * shifts TextObjectTMP children 0.01 down on entering down and back up on leaving it. The change
 * is then forwarded to registered delegates. Click and hover sounds use the configured names,
 * falling back to app defaults.
 */
using Alignments;
using App.Jobs;
using Effects;
using ni.game.based.text;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based.ui
{
	[ExecuteInEditMode]
    public class NIButtonMesh : NIButtonBaseMesh
    {
	    public delegate void OnSetStateDelegate(NIButtonStates previousState, NIButtonStates currentState);
	    private OnSetStateDelegate myOnSetStateDelegate;
	    public DropDownNameList Skin = new DropDownNameList("ButtonSkinEnum");
        
        /// <summary>
        /// Separate from the base class's private press flag; it records whether text is currently
        /// shifted, so each shift down is paired with one shift up.
        /// </summary>
        private bool myWasDown;
        
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
	        base._unSerializeImpl(serializer, false);
	        
	        if (callOnCreate)
		        onCreated();
	        
	        // force "up" state internally to avoid unexpected behaviours.
	        setState(NIButtonStates.up);
        }

        protected override void onSetState(NIButtonStates previousState, NIButtonStates currentState)
        {
	        setFrame((int) currentState);

	        // Example: text at y 0.2 moves to 0.19 on down and back to 0.2 on leaving down.
	        // Transform and TransformDataComponent are both updated.
	        if (!myWasDown && currentState == NIButtonStates.down)
	        {
		        myWasDown = true;
		        forEachChildren<TextObjectTMP>(child =>
		        {
			        // Shift down the text
			        var childPos = child.transform.localPosition;
			        child.transform.localPosition = PositionUtils.WithY(childPos, childPos.y - 0.01f);
			        child.TransformDataComponent.y = childPos.y - 0.01f;
			        return true;
		        }, true);
	        }
	        else if (myWasDown && currentState != NIButtonStates.down)
	        {
		        myWasDown = false;
		        forEachChildren<TextObjectTMP>(child =>
		        {
			        // Shift up the text
			        var childPos = child.transform.localPosition;
			        child.transform.localPosition = PositionUtils.WithY(childPos, childPos.y + 0.01f);
			        child.TransformDataComponent.y = childPos.y + 0.01f;
			        return true;
		        }, true);
	        }
	        
	        if (myOnSetStateDelegate != null)
	        {
		        myOnSetStateDelegate(previousState, currentState);
	        }
        }

        public void addOnSetStateDelegate(OnSetStateDelegate onSetStateDelegate)
        {
	        myOnSetStateDelegate += onSetStateDelegate;
        }

        protected override void onBeforeClick()
        {
	        base.onBeforeClick();
	        if (!Str.isNullOrEmpty(myClickSound))
	        {
		        GameContext.SceneRouter.playSound(myClickSound);
	        }
	        else
	        {
		        GameContext.SceneRouter.playSound(AppConfig2.GetDefaultButtonClickSound().String);
	        }
        }

        /// <summary>
        /// On activation while enabled, hover or up is chosen from the current mouse position.
        /// </summary>
        protected override void onSetActive(bool isActive)
        {
	        if (isActive && isEnabled())
	        {
		        if (isMouseHoveredDeeply())
		        {
			        setState(NIButtonStates.hover);
		        }
		        else
		        {
			        setState(NIButtonStates.up);
		        }
	        }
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
		        GameContext.SceneRouter.playSound(AppConfig2.GetDefaultButtonHoverSound());
	        }
        }
    }
}
