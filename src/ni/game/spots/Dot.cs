/*
 * Plain data for a named point on an entity: position, id, data text, owner and editor flags, plus
 * two events that carry a Dot when it is selected or moved.
 */
using UnityEngine;

namespace ni.game.spots {
	public class DotSelectedEvent : ni.events.AbstractEvent {
		public Dot dot;
		public DotSelectedEvent(Dot dot) { this.dot = dot; }
	}

	public class DotMovedEvent : ni.events.AbstractEvent {
		public Dot dot;
		public DotMovedEvent(Dot dot) { this.dot = dot; }
	}

	public class Dot {
		public Vector3 myPosition = new Vector3();
		public bool    myIsLocalDot = false;
		public long    myId = -1;
		public ni.utils.str.Str myData = ni.utils.str.Str.Empty;
		public bool      myIsLockMovingInEditor = false;
		public ni.utils.str.Str myOwner = ni.utils.str.Str.Empty; // owner is a entity id but to make it can be serialized (we need to find that entity)
		public bool   myIsVisibleInEditor = true; 

		public Dot(){}

		/// <summary>
		/// Returns a new Dot with all seven fields copied, so a caller can change the copy's fields
		/// without touching this one.
		/// </summary>
		public Dot clone() {
			Dot clone = new Dot() {
				myData       = myData,
				myId         = myId,
				myIsVisibleInEditor = myIsVisibleInEditor,
				myOwner      = myOwner,
				myPosition   = myPosition,
				myIsLocalDot = myIsLocalDot,
				myIsLockMovingInEditor = myIsLockMovingInEditor
			};
			return clone;
		}
	}
}
