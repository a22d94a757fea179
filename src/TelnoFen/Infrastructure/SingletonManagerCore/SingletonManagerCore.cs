/*
 * Holds per-service bookkeeping for the registry and defines a service that chains start-up: when
 * the data-loaded phase reaches it, it starts the logic-loaded phase across all registered
 * services.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.Infrastructure.SingletonManagerCore {
    public class SingletonMetaData : IEquatable<SingletonMetaData>
    {
        public string debugName;
        public Singleton singleton;
        public Dictionary<SingletonPhase, bool> performedPhases;

        public SingletonMetaData(Singleton singleton)
        {
            this.singleton = singleton;
        }

        public bool Equals(SingletonMetaData other)
        {
            return singleton == other.singleton;
        }

        /// <summary>
        /// The constructor only stores the service, so Init must run before debugName or
        /// performedPhases are read; each call starts a fresh phase record.
        /// </summary>
        internal void Init()
        {
            debugName = singleton.GetType().Name;
            performedPhases = new Dictionary<SingletonPhase, bool>();
        }
    }

    public class Slowpoke : Singleton {
        public override void OnDataLoaded()
        {
            SingletonManager.InitiatePhase(SingletonPhase.LogicLoaded);
        }  
    }
}
