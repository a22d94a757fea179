/*
 * Base for singletons that raise NetworkUpdate at a fixed interval of DataStorage.updateRate,
 * driven by a per-frame Update that Init subscribes. Nothing fires until Init has set the first
 * deadline and hooked Update.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft.Network {
    public abstract class NetworkConductor : Singleton {
        public event EventHandler<EventArgs> NetworkUpdate;

        private float nextUpdateTime;

        protected NetworkConductor() { }

        protected ConnectionConfig GetConfig() {
            return new ConnectionConfig();
        }

        public override void Init() {
            this.nextUpdateTime = Time.time + DataStorage.updateRate;

            var unityEvent = SingletonManager.Get<UnityEvent>();
            unityEvent.Subscribe(UnityEventType.Update, Update);
        }

        public override void Dispose() {
            SingletonManager.Get<UnityEvent>().Unsubscribe(UnityEventType.Update, Update);
        }

        void Update() {
            if (Time.time >= nextUpdateTime) {
                // Adding the rate to the old deadline, not to Time.time, keeps ticks on a fixed
                // schedule. After a long frame, the missed ticks fire one per frame until the
                // deadline catches up.
                this.nextUpdateTime += DataStorage.updateRate;

                if (this.NetworkUpdate != null) {
                    this.NetworkUpdate(this, null);
                }
            }
        }
    }
}
