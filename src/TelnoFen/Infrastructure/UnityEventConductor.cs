/*
 * A concrete UnityEvent subclass that adds no behavior of its own.
 */
using UnityEngine;
using TelnoFen.MagicCraft.Server;
using TelnoFen.Utils.Pools;

namespace TelnoFen.Infrastructure {
	public class UnityEventConductor : UnityEvent {
		public UnityEventConductor()
			: base() {
		}
	}
}
