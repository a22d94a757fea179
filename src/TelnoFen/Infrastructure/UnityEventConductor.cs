/*
 * A concrete UnityEvent subclass that adds no behavior of its own.
 */
using UnityEngine;

namespace TelnoFen.Infrastructure {
	public class UnityEventConductor : UnityEvent {
		public UnityEventConductor()
			: base() {
		}
	}
}
