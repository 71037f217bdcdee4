/*
 * Creates its four panels once, adds them as children and keeps them inactive. Each ClearAndReset
 * empties the stack and adds back only the panels that fit the current selection. With a single
 * selected entity, it adds the animator, object selector and label panels, in that order, each
 * only when the entity has what that panel needs. Otherwise, with more than one object selected,
 * it adds only the multiple-selection panel. With nothing selected, the stack stays empty.
 */
using App.Cheats;
using App.DebugTools;
using App.Editor.Events;
using ni.game.based;
using UnityEngine;
using Control = App.Cheats.CheatCommands;

namespace App.Editor.Checkboxes
{
	/// <summary>
	/// Side window for values shared by all objects of the selected object's type: its animator
	/// FPS and category, its object selector scale with the object's own label scale, or, with
	/// several objects selected, their category. ApplyButton saves the registries.
	/// </summary>
	public class GlobalsWindow : PropertiesWindowBase
	{
		private MeshAnimatorGlobalsPanel meshAnimatorPanel;
		private ObjectSelectorGlobalsPanel objectSelectorPanel;
		private LabelComponentPanel labelPanel;
		private MultipleSelectedObjectsPanel multipleSelectedPanel;

		protected override void onCreated()
		{
			base.onCreated();
			meshAnimatorPanel = BaseObject.createObject<MeshAnimatorGlobalsPanel>();
			addChild(meshAnimatorPanel, default(Vector3), false);
			// The same panel instances are rebound each time instead of being created per
			// selection.
			meshAnimatorPanel.setActive(false);
			objectSelectorPanel = BaseObject.createObject<ObjectSelectorGlobalsPanel>();
			addChild(objectSelectorPanel, default(Vector3), false);
			objectSelectorPanel.setActive(false);
			labelPanel = BaseObject.createObject<LabelComponentPanel>();
			addChild(labelPanel, default(Vector3), false);
			labelPanel.setActive(false);
			multipleSelectedPanel = BaseObject.createObject<MultipleSelectedObjectsPanel>();
			addChild(multipleSelectedPanel, default(Vector3), false);
			multipleSelectedPanel.setActive(false);
		}

		public override void ClearAndReset()
		{
			Clear();
			// The stack restarts from the same top offset as the layer rows.
			StackOffset = 4.3f;
			EntityBase selected = Control.GetEditorSession().GetSelectedEntity();
			if (selected != null)
			{
				MeshAnimationState animationState = selected.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
				// An animation state without a mesh animator gets no panel.
				if (animationState != null && animationState.meshAnimator != null)
				{
					meshAnimatorPanel.Bind(animationState);
					Add(meshAnimatorPanel);
				}
				SerializerHolder serializerHolder = selected.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex);
				if (serializerHolder != null && serializerHolder.serializer != null)
				{
					// The panel is keyed by the object's type, so its values are shared by every
					// object of that type.
					objectSelectorPanel.SetSelector(serializerHolder.serializer.getObjectType());
					Add(objectSelectorPanel);
				}
				// SyncFromSpot both fills the panel and reports whether the selected object has a
				// label to show.
				if (labelPanel.SyncFromSpot(selected))
				{
					Add(labelPanel);
				}
			}
			else if (Control.GetEditorSession().GetSelectionCount() > 1)
			{
				multipleSelectedPanel.BindToSelection();
				Add(multipleSelectedPanel);
			}
		}
	}
}
