/*
 * Two event types, each carrying one public 32-bit integer Value that its constructor sets and
 * callers may later overwrite.
 */
using System;
using UnityEngine;
using ni.events;
using INT32 = System.Int32;

namespace ScreenEvents {
	public class IntValueEvent : AbstractEvent {
		public INT32 Value;
		public IntValueEvent(int value) {
			this.Value = value;
		}
	}

	public class IntSignalEvent : AbstractEvent {
		public Int32 Value;
		public IntSignalEvent(Int32 value) {
			this.Value = value;
		}
	}
}
