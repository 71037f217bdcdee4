/*
 * Static helpers that apply editor interaction to an entity's visual parts. Each method looks up
 * the entity's SpotHolder and TransformComponent and acts on whichever exist: the holder's spot
 * and the transform's base object. An entity with both components gets the change on both.
 * SetHoverEnabled, AddSpot and BindInteraction wire hover colliders, child objects and click, drag
 * and hover callbacks. ClearAndRebuildSpots and ToggleDotSpots keep the context's spot list in
 * step with the dots in the entity's DotRegistry. SetSelector adds or removes a child spot named
 * "selector" and then shows or hides the dot spots to match the selection.
 */
using ni.ui;
using ni.utils.str;

namespace App.Cheats
{
	public partial class SpotUtility
	{
		public SpotUtility()
		: base()
		{
		}

		/// <summary>
		/// Disabling never creates a collider. When a part has none, only enabled == true makes one
		/// through addCollider; an existing collider is toggled in place.
		/// </summary>
		public static void SetHoverEnabled(EntityBase entity, bool enabled)
		{
			global::App.Editor.Events.SpotHolder holder = entity.GetComponent<global::App.Editor.Events.SpotHolder>(global::App.Editor.Events.SpotHolder.TypeIndex);
			if (holder != null) {
				UnityEngine.Collider spotCollider = holder.spot.getHoverCollider();
				if (spotCollider != null) {
					spotCollider.enabled = enabled;
				} else if (enabled) {
					holder.spot.addCollider();
				}
			}

			global::App.Editor.Events.TransformComponent transformComponent = entity.GetComponent<global::App.Editor.Events.TransformComponent>(global::App.Editor.Events.TransformComponent.TypeIndex);
			if (transformComponent != null) {
				ni.game.based.BaseObject baseObject = transformComponent.getBaseObject();
				UnityEngine.Collider objectCollider = baseObject.getHoverCollider();
				if (objectCollider != null) {
					objectCollider.enabled = enabled;
				} else if (enabled) {
					baseObject.addCollider(null);
				}
			}
		}

		/// <summary>
		/// Parents the spot at a zero local offset under each part that exists; an entity with
		/// neither component is left unchanged.
		/// </summary>
		public static void AddSpot(EntityBase entity, ni.game.based.Spot spot)
		{
			global::App.Editor.Events.SpotHolder holder = entity.GetComponent<global::App.Editor.Events.SpotHolder>(global::App.Editor.Events.SpotHolder.TypeIndex);
			if (holder != null) {
				holder.spot.addChild(spot, new UnityEngine.Vector3(), false);
			}

			global::App.Editor.Events.TransformComponent transformComponent = entity.GetComponent<global::App.Editor.Events.TransformComponent>(global::App.Editor.Events.TransformComponent.TypeIndex);
			if (transformComponent != null) {
				transformComponent.getBaseObject().addChild(spot, new UnityEngine.Vector3(), false);
			}
		}

		/// <summary>
		/// Both parts get the same callbacks. The spot takes the click as its myClickDelegate field
		/// and the base object takes it through setLBClickListener. Hover delegates are added
		/// rather than set, and drag-and-drop is switched on after its listeners are in place.
		/// </summary>
		public static void BindInteraction(EntityBase entity, global::App.Jobs.Callback onClick, global::App.Jobs.Callback onDragStart, ni.ui.dragdrop.DragDropHelper.DragDelegate onDrag, global::App.Jobs.Callback onDragEnd, global::App.Jobs.Callback onHoverEnter, global::App.Jobs.Callback onHoverLeave)
		{
			global::App.Editor.Events.SpotHolder holder = entity.GetComponent<global::App.Editor.Events.SpotHolder>(global::App.Editor.Events.SpotHolder.TypeIndex);
			if (holder != null) {
				holder.spot.myClickDelegate = onClick;
				holder.spot.setDDListeners(onDragStart, onDrag, onDragEnd);
				holder.spot.addOnHoverEnterDelegate(onHoverEnter);
				holder.spot.addOnHoverLeaveDelegate(onHoverLeave);
				holder.spot.enableDD(true);
			}

			global::App.Editor.Events.TransformComponent transformComponent = entity.GetComponent<global::App.Editor.Events.TransformComponent>(global::App.Editor.Events.TransformComponent.TypeIndex);
			if (transformComponent != null) {
				ni.game.based.BaseObject baseObject = transformComponent.getBaseObject();
				baseObject.setLBClickListener(onClick);
				baseObject.setDDListeners(onDragStart, onDrag, onDragEnd);
				baseObject.enableDD(true);
				baseObject.addOnHoverEnterDelegate(onHoverEnter);
				baseObject.addOnHoverLeaveDelegate(onHoverLeave);
			}
		}

		/// <summary>
		/// Does nothing unless the entity has a DotRegistry. Otherwise every spot in the context's
		/// list is destroyed, the list is emptied and the context reset, and then CreateSpotForDot
		/// runs once for each registered dot.
		/// </summary>
		public static void ClearAndRebuildSpots(EntityBase entity, EditorContext context)
		{
			global::App.Editor.Events.DotRegistry registry = entity.GetComponent<global::App.Editor.Events.DotRegistry>(global::App.Editor.Events.DotRegistry.TypeIndex);
			if (registry != null) {
				global::Alignments.ActionList<ni.game.based.Spot> spots = context.GetSpots();
				// Destroys from the last spot to the first; the list itself is emptied only
				// afterwards, by Clear.
				for (int i = spots.GetCount() - 1; i >= 0; i--) {
					spots.GetAt(i).destroy();
				}

				spots.Clear();
				if (context != null) {
					context.ResetSpots();
				}

				global::Alignments.ComponentList<ni.game.spots.Dot> dots = registry.GetDots();
				for (int j = 0; j < dots.GetCount(); j++) {
					context.CreateSpotForDot(entity, dots.GetAt(j), context);
				}
			}
		}

		public static void ToggleDotSpots(EntityBase entity, bool show, EditorContext context)
		{
			global::App.Editor.Events.DotRegistry registry = entity.GetComponent<global::App.Editor.Events.DotRegistry>(global::App.Editor.Events.DotRegistry.TypeIndex);
			if (registry != null) {
				global::Alignments.ComponentList<ni.game.spots.Dot> dots = registry.GetDots();
				// Showing calls CreateSpotForDot for each registered dot. Hiding destroys every
				// spot in the context's list and resets the context, the same teardown
				// ClearAndRebuildSpots does before it rebuilds.
				if (show) {
					for (int i = 0; i < dots.GetCount(); i++) {
						context.CreateSpotForDot(entity, dots.GetAt(i), context);
					}
				} else {
					global::Alignments.ActionList<ni.game.based.Spot> spots = context.GetSpots();
					for (int j = spots.GetCount() - 1; j >= 0; j--) {
						spots.GetAt(j).destroy();
					}

					spots.Clear();
					if (context != null) {
						context.ResetSpots();
					}
				}
			}
		}

		public static void SetSelector(EntityBase entity, bool selected, EditorContext context)
		{
			global::App.Editor.Events.SpotHolder holder = entity.GetComponent<global::App.Editor.Events.SpotHolder>(global::App.Editor.Events.SpotHolder.TypeIndex);
			if (holder != null) {
				// Deselecting finds the child again by the name "selector", so both branches
				// depend on that name.
				if (selected) {
					ni.game.based.Spot selector = ni.game.based.BaseObject.createObject<ni.game.based.Spot>(null, true);
					selector.name = "selector";
					selector.setup(0.26f, false);
					selector.setType(3);
					holder.spot.addChild(selector, new UnityEngine.Vector3(), false);
					selector.transform.localPosition = new UnityEngine.Vector3(0, 0, 0.001f);
				} else {
					ni.game.based.Spot selector = holder.spot.getChildByName<ni.game.based.Spot>("selector");
					if (selector != null) {
						selector.destroy();
					}
				}

				// With a context the dot spots follow the selection and the method ends; otherwise
				// the animated-entity check below runs, which without a context has nowhere to keep
				// dot spots.
				if (context != null) {
					ToggleDotSpots(entity, selected, context);
					return;
				}
			}

			// With a context, this point is reached only when the entity has no SpotHolder; dot
			// spots then follow the selection only for entities that carry a MeshAnimationState.
			global::App.Editor.Events.MeshAnimationState animationState = entity.GetComponent<global::App.Editor.Events.MeshAnimationState>(global::App.Editor.Events.MeshAnimationState.TypeIndex);
			if (animationState != null && context != null) {
				ToggleDotSpots(entity, selected, context);
			}
		}
	}
}
