/*
 * Makes a mesh animator object register for updates on creation and re-register its hover collider
 * on every mesh change. Its collider size is read from serialized data.
 */
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
    public class NIContainerMesh : MeshAnimatorObject
    {
	    public float myColliderWidth = 1f;
        public float myColliderHeight = 1f;
        
        protected override void onCreated()
        {
        	base.onCreated();
	        registerForUpdates();
        }

        public override void setMesh(Str resName)
        {
	        base.setMesh(resName);
	        registerHoverCollider(getCollider());
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
	        base._unSerializeImpl(serializer, false);

	        // The key "myWindowWidth" wins when present, then "myColliderWidth", then 1.
	        myColliderWidth = serializer.getFloat("myWindowWidth", 
		        serializer.getFloat("myColliderWidth", 1f));
	        
	        myColliderHeight = serializer.getFloat("myWindowHeight", 
		        serializer.getFloat("myColliderHeight", 1f));

	        if (callOnCreate)
	        {
		        onCreated();
	        }
        }

        /// <summary>
        /// Intentionally empty override.
        /// </summary>
        protected override void onApplyModifications()
        {

        }

        public void _editor_initialize_NIMeshContainer()
        {
	        explicitOnCreated();
        }
    }
}
