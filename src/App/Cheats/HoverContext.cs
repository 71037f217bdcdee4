using Alignments;
using UnityEngine;
using App.Editor.Events;
using App.Jobs;
using ni.game.logic.features;

namespace App.Cheats
{
	/// <summary>
	/// The level entity under the mouse. Level objects report hover enter and leave here from
	/// their hover delegates; update, once a frame after the systems ran, takes the reports over,
	/// fires EntityHoverLeaveEvent and EntityHoverEnterEvent, sets instance to the hovered entity,
	/// or to null while ClickBlocker is on outside the level editor (level objects take a press
	/// only from instance), and fires EntityClickEvent for a left click completed (released) while
	/// instance is set, after the entity's own click listeners ran.
	/// </summary>
	public static class HoverContext
	{
		public static Entity instance;

		private static Entity hovered;

		public static Entity onEnterHoveringObject;

		public static Entity onLeaveHoveringObject;

		public static void update()
		{
			Entity left = onLeaveHoveringObject;
			Entity entered = onEnterHoveringObject;
			onLeaveHoveringObject = null;
			onEnterHoveringObject = null;
			if (left != null)
			{
				if (hovered == left)
				{
					hovered = null;
				}
				GameContext.Events.fireEvent(new EntityHoverLeaveEvent(left));
			}
			if (entered != null)
			{
				hovered = entered;
				GameContext.Events.fireEvent(new EntityHoverEnterEvent(entered));
			}
			instance = ClickBlocker.isActive() && !GameContext.IsEditorRunning() ? null : hovered;
			if (instance != null && Input.GetMouseButtonUp(0))
			{
				GameContext.Events.fireEvent(new EntityClickEvent(instance));
			}
		}

		public static void playHoverSound()
		{
			GameContext.SceneRouter.playSound(AppConfig2.GetDefaultButtonHoverSound());
		}
	}
}
