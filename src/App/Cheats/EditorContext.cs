using System.Collections.Generic;
using Alignments;
using App.Editor.Events;
using ni.game.based;
using ni.game.spots;
using UnityEngine;

namespace App.Cheats
{
	/// <summary>
	/// The spot and dot side of an editor session: one small spot per shown dot, placed on the
	/// dot's entity so it follows the entity, and the selected dot. A spot is clicked to select its
	/// dot and dragged to move it, unless the dot is locked against moving.
	/// </summary>
	public class EditorContext
	{
		/// <summary>
		/// Spot colours (columns of the spots texture); 3 is the selection marker of SpotUtility.
		/// </summary>
		private const int LocalDotSpotType = 0;
		private const int GlobalDotSpotType = 1;
		private const int MovedDotSpotType = 2;
		private const int SelectedDotSpotType = 4;
		private const float DotSpotRadius = 0.08f;
		private const float HiddenDotAlpha = 0.25f;
		private const float DotAlpha = 1f;

		public Dot selectedDot;

		private readonly ActionList<Spot> spots = new ActionList<Spot>(16);
		private readonly Dictionary<Dot, Spot> spotsByDot = new Dictionary<Dot, Spot>();

		/// <summary>
		/// A locked dot keeps its place when its spot is dragged.
		/// </summary>
		public static bool IsDotLocked(Dot dot)
		{
			return dot != null && dot.myIsLockMovingInEditor;
		}

		public static void SetDotLocked(Dot dot, bool locked)
		{
			dot.myIsLockMovingInEditor = locked;
		}

		public ActionList<Spot> GetSpots()
		{
			return spots;
		}

		/// <summary>
		/// Forgets which spot shows which dot; SpotUtility destroys and clears the spots first.
		/// </summary>
		public void ResetSpots()
		{
			spotsByDot.Clear();
		}

		/// <summary>
		/// Shows dot as a spot on entity's object; the spot is kept by owner.
		/// </summary>
		public Spot CreateSpotForDot(EntityBase entity, Dot dot, EditorContext owner)
		{
			Spot spot = BaseObject.createObject<Spot>(null, true);
			spot.name = "DOT: " + dot.myData.String;
			spot.setup(DotSpotRadius, true);
			SpotUtility.AddSpot(entity, spot);
			owner.spots.Add(spot);
			owner.spotsByDot[dot] = spot;
			owner.UpdateSpotForDot(entity, dot);
			owner.updateSpotForDotColor(dot);

			DotSpotHandlers handlers = new DotSpotHandlers();
			handlers.owner = owner;
			handlers.entity = entity;
			handlers.dot = dot;
			handlers.spot = spot;
			spot.myClickDelegate = handlers.OnClick;
			spot.setDDListeners(null, handlers.OnDrag, handlers.OnDragEnd);
			spot.enableDD(true);
			return spot;
		}

		/// <summary>
		/// Puts the dot's spot at the dot's place on its entity, slightly in front of it.
		/// </summary>
		public void UpdateSpotForDot(EntityBase entity, Dot dot)
		{
			Spot spot = GetSpotForDot(dot);
			if (spot != null)
			{
				spot.transform.localPosition = new Vector3(dot.myPosition.x, dot.myPosition.y, dot.myPosition.z - 0.01f);
			}
		}

		/// <summary>
		/// The selected dot is marked; otherwise local, global and moved global dots differ in
		/// colour, and dots hidden in the editor are faint.
		/// </summary>
		public void updateSpotForDotColor(Dot dot)
		{
			Spot spot = GetSpotForDot(dot);
			if (spot == null)
			{
				return;
			}
			if (dot == selectedDot)
			{
				spot.setType(SelectedDotSpotType);
			}
			else if (DotRegistry.IsDotRegistered(dot))
			{
				spot.setType(DotRegistry.IsDotMoved(dot) ? MovedDotSpotType : GlobalDotSpotType);
			}
			else
			{
				spot.setType(LocalDotSpotType);
			}
			spot.setAlpha(dot.myIsVisibleInEditor ? DotAlpha : HiddenDotAlpha);
		}

		public Spot GetSpotForDot(Dot dot)
		{
			Spot spot;
			if (dot != null && spotsByDot.TryGetValue(dot, out spot))
			{
				return spot;
			}
			return null;
		}

		/// <summary>
		/// Marks dot as the selected one and tells the dot panels.
		/// </summary>
		public virtual void SelectDot(Dot dot)
		{
			Dot previous = selectedDot;
			selectedDot = dot;
			if (previous != null)
			{
				updateSpotForDotColor(previous);
			}
			if (dot != null)
			{
				updateSpotForDotColor(dot);
				App.Jobs.GameContext.Events.fireEvent(new DotSelectedEvent(dot));
			}
		}

		/// <summary>
		/// Moves the dot with its spot; the spot's new place is taken back into the object's space.
		/// </summary>
		private void MoveDot(EntityBase entity, Dot dot, Spot spot, Vector3 delta)
		{
			if (IsDotLocked(dot))
			{
				return;
			}
			Transform objectTransform = spot.transform.parent;
			if (objectTransform == null)
			{
				return;
			}
			Vector3 local = objectTransform.InverseTransformPoint(spot.transform.position + delta);
			dot.myPosition = new Vector3(local.x, local.y, dot.myPosition.z);
			UpdateSpotForDot(entity, dot);
			App.Jobs.GameContext.Events.fireEvent(new DotMovedEvent(dot));
		}

		private sealed class DotSpotHandlers
		{
			internal EditorContext owner;
			internal EntityBase entity;
			internal Dot dot;
			internal Spot spot;

			internal void OnClick()
			{
				owner.SelectDot(dot);
			}

			internal void OnDrag(Vector3 delta)
			{
				owner.MoveDot(entity, dot, spot, delta);
			}

			internal void OnDragEnd()
			{
				owner.updateSpotForDotColor(dot);
			}
		}
	}
}
