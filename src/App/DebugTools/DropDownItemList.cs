/*
 * Dropdown list that can show a preview object inside each button's "MeshPlaceHolder" child:
 * either an animator loaded from a resource or a spot of a given type. Two parallel lists hold one
 * slot per button. Each slot records the name it displays and the object created for it. A repeat
 * call with the same name does nothing, while a new name destroys the old preview before building
 * the new one.
 */
using App.Editor.Events;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;

namespace App.DebugTools
{
	public class DropDownItemList : NIDropDownList
	{
		private System.Collections.Generic.List<Str> itemResourceNames;
		private System.Collections.Generic.List<ni.game.based.BaseObject> itemObjects; 
		
		protected override void onCreated()
		{
			base.onCreated();
			// The lists are sized from the buttons that exist at creation, so an index passed to
			// SetItemMesh or SetItemSpot must be below that count.
			itemResourceNames = new System.Collections.Generic.List<Str>( myDropdownListButtons.Count );
			itemObjects = new System.Collections.Generic.List<ni.game.based.BaseObject>( myDropdownListButtons.Count );
			for ( int i = 0; i < myDropdownListButtons.Count; i++ )
			{
				itemResourceNames.Add( Str.Empty );
				itemObjects.Add( null );
			}
		}

		public void SetItemMesh( int index, Str resourceName, Vector2 maxExtents )
		{
			if ( !itemResourceNames[ index ].Equals( resourceName ) )
			{
				if ( itemObjects[ index ] )
				{
					itemObjects[ index ].destroy();
				}
				// The name is stored before the placeholder is checked, so a later call with the
				// same name is skipped even if no preview was built.
				itemResourceNames[ index ] = resourceName;
				var meshHolder = myDropdownListButtons[ index ].getChildByName<ni.game.based.DisplayObject>( "MeshPlaceHolder" );
				if ( meshHolder )
				{
					var animator = ni.animation.AnimatorRegistry.createFromResource( resourceName );
					var stopHandler = animator.getEntity().GetComponent<StopHandlerComponent>( StopHandlerComponent.TypeId );
					// The preview is stopped with no callback.
					if ( stopHandler != null )
					{
						stopHandler.StopWithCallback( null );
					}
					var meshAnimator = animator as ni.animation.mesh.MeshAnimator;
					if ( meshAnimator )
					{
						meshAnimator.setSequence( animator.getDefaultSequence(), forceSwitching: false );
					}
					meshHolder.addChild( animator );
					var bounds = animator.calculateMaxAABB();
					// Spline animators are measured by their current frame bounds instead of the
					// maximum bounds.
					if ( animator.getAnimatorType() == ni.game.based.BaseObject.str_splineAnimator )
					{
						bounds = animator.calculateFrameAABB();
					}
					// The preview is fitted into maxExtents with its aspect ratio kept. For
					// example, maxExtents (1,1) and extents (2,0.5) give min(0.5, 2) = 0.5. A zero
					// extent on either axis leaves the scale at 1.
					var selectScale = 1f;
					if ( bounds.extents.x > 0f )
					{
						if ( bounds.extents.y > 0f )
						{
							selectScale = Mathf.Min( maxExtents.x / bounds.extents.x, maxExtents.y / bounds.extents.y );
						}
					}
					animator.transform.localScale *= selectScale;
					// Offsetting by the scaled bounds centre moves the preview so that its centre
					// lies at the placeholder's origin.
					animator.transform.position -= bounds.center * selectScale;
					itemObjects[ index ] = animator;
				}
			}
		}
		
		public void SetItemSpot( int index, int spotType )
		{
			// The key is "spot" followed by the type number; type 3 gives "spot3". It shares the
			// name list with the resource names.
			var spotsArray = Str.create( "spot" + spotType );
			if ( !itemResourceNames[ index ].Equals( spotsArray ) )
			{
				if ( itemObjects[ index ] )
				{
					itemObjects[ index ].destroy();
				}
				var meshHolder = myDropdownListButtons[ index ].getChildByName<ni.game.based.DisplayObject>( "MeshPlaceHolder" );
				if ( meshHolder )
				{
					// Unlike SetItemMesh, the name is recorded only when a placeholder exists.
					itemResourceNames[ index ] = spotsArray;
					var spot = ni.game.based.BaseObject.createObject<ni.game.based.Spot>();
					spot.setup( 0.16f, createAndRegisterCollider: true );
					spot.setType( spotType );
					meshHolder.addChild( spot );
					itemObjects[ index ] = spot;
				}
			}
		}
	}
}
