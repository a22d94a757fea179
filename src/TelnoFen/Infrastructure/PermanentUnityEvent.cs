/*
 * A runtime conductor whose proxy object has its own name and is kept alive, because Dispose is
 * overridden with an empty body.
 */
using UnityEngine;

namespace TelnoFen.Infrastructure {
	public class PermanentUnityEvent : UnityEventRuntimeConductor {
		public PermanentUnityEvent()
			: base() {
		}

		public override void Init() {
		    // Must be set before base.Init, because the base creates the proxy object under this
		    // name.
		    proxyName = "PermanentEventProxy";
			base.Init();
		}

		public override void Dispose () {
		}
	}
}
