/*
 * Connects UnityEvent to the engine by creating a proxy GameObject that carries a
 * UnityEventComponent and pointing its callbacks at the base class's handlers.
 */
using System;
using UnityEngine;

namespace TelnoFen.Infrastructure {
	public class UnityEventRuntimeConductor : UnityEvent {

	    protected string proxyName = "CurrentEventProxy";

		private UnityEventComponent component_;

		public UnityEventRuntimeConductor()
			: base() {
		}

	    public override void Init() {
            base.Init();

			GameObject unityEventProxy = new GameObject(proxyName);
			// Keeps the proxy alive across scene loads, so events keep flowing until Dispose runs.
			UnityEngine.Object.DontDestroyOnLoad(unityEventProxy);

			component_ = unityEventProxy.AddComponent<UnityEventComponent>();
			// Both delegates are assigned here, which meets the component's requirement that
			// BoolEvent is never null.
			component_.NullEvent = HandleNullEvent;
			component_.BoolEvent = HandleBoolEvent;
		}

        public override void Dispose () {
            base.Dispose();
			// Requires Init to have run first, otherwise component_ is still null.
			UnityEngine.Object.Destroy(component_.gameObject);
		}
	}
}
