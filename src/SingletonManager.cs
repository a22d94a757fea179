/*
 * Keeps a process-wide registry of Singleton services in two static scopes: a permanent one that
 * lives until Dispose and a per-state one that Reset drops. Init must run first to create both
 * collections. Add then places a service in one scope, and Get, TryGet and Contains look it up by
 * type, permanent scope first. InitiatePhase drives a start-up stage by running the phase over the
 * permanent services and then the current ones, between the started and completed events.
 */
using System;
using System.Collections.Generic;
using TelnoFen.Infrastructure.SingletonManagerCore;

public class SingletonManager {
    /// <summary>
    /// Both scopes are static, so every caller in the process shares them; null means not yet
    /// created or already disposed.
    /// </summary>
    private static Singletons permanentSingletons;
    private static Singletons currentSingletons;

    public static event Action<SingletonPhase> PhaseStarted;
    public static event Action<SingletonPhase> PhaseCompleted;

    public static bool Inited {
        get {
            return permanentSingletons != null;
        }
    }

    public SingletonManager() {
    }

    /// <summary>
    /// A second call keeps the existing current scope, ignores stateName and only logs a warning;
    /// call Reset first to start a new state scope.
    /// </summary>
    public static void Init(string stateName = "current")
    {
        if (permanentSingletons == null)
            permanentSingletons = new Singletons("Permanent Singletons");

        if (currentSingletons == null)
            currentSingletons = new Singletons(stateName + " Singletons");
        else
        {
            Log.Warning(
                "Attempt to initializate multiply SingletonManagers!");
        }
    }

    /// <summary>
    /// Clears the state scope before the permanent one, after which Inited is false and Init can
    /// rebuild both.
    /// </summary>
    public static void Dispose()
    {
        Reset();

        if (permanentSingletons != null)
        {
            permanentSingletons.Clear();
            permanentSingletons = null;
        }
    }

    public static void Reset()
    {
        if (currentSingletons != null)
        {
            currentSingletons.Clear();
            currentSingletons = null;
        }
    }

    public static bool Contains<T>() where T : Singleton
        {
            return (permanentSingletons != null && permanentSingletons.ContainsKey(typeof(T)))
                || (currentSingletons != null && currentSingletons.ContainsKey(typeof(T)));
        }

        public static void Get<T>(out T singlton) where T : Singleton {
            singlton = Get<T>();
        }  
    
        /// <summary>
        /// Resolves through TryGet and turns a miss into a NullReferenceException that names the
        /// requested type.
        /// </summary>
        public static T Get<T>() where T : Singleton
        {
            T singleton;
            if (TryGet(out singleton))
                return singleton;

            throw new NullReferenceException(
                    string.Format("Singleton {0} is not defined!", typeof(T)));
        }

        /// <summary>
        /// The permanent scope is asked first, so a type registered in both scopes resolves to the
        /// permanent instance.
        /// </summary>
        public static bool TryGet<T>(out T singleton) where T : Singleton
        {
            if (permanentSingletons != null &&
                    permanentSingletons.TryGet(out singleton))
                return true;

            if (currentSingletons != null &&
                    currentSingletons.TryGet(out singleton))
                return true;

            singleton = default(T);
            return false;
        }

        /// <summary>
        /// Listeners see PhaseStarted before any service runs the phase and PhaseCompleted after
        /// both scopes have run it.
        /// </summary>
        public static void InitiatePhase(SingletonPhase phase)
        {
            if (PhaseStarted != null)
                PhaseStarted(phase);

            SingletonPass.Perfom(phase, permanentSingletons);

            if (currentSingletons != null)
                SingletonPass.Perfom(phase, currentSingletons);

            if (PhaseCompleted != null)
                PhaseCompleted(phase);
        }

        /// <summary>
        /// The permanent flag only selects which scope receives the service; callers get back
        /// whatever the collection returns and cast it.
        /// </summary>
        public static Singleton Add(Type t, Singleton singleton,
                bool permanent = false)
        {
            Singletons collection = permanent
                ? permanentSingletons
                : currentSingletons;

            return collection.Add(t, singleton);
        }

        public static T Add<T>(bool permanent = false) where T : Singleton, new()
        {
            return (T)Add(typeof(T), new T(), permanent);
        }

        /// <summary>
        /// Keyed by the compile-time T, so a derived instance passed here is registered under the
        /// type it is declared as.
        /// </summary>
        public static T Add<T>(T singleton, bool permanent = false) where T : Singleton
        {
            return (T)Add(typeof(T), singleton, permanent);
        }

        public static void RemovePermanentSingleton<T>(T singleton) where T : Singleton
        {
            if (permanentSingletons.ContainsKey<T>())
                permanentSingletons.Remove(singleton);
        }

        public static void RemovePermanentSingleton<T>() where T : Singleton
        {
            T t;
            if(permanentSingletons != null && permanentSingletons.TryGet<T>(out t))
                permanentSingletons.Remove(t);
        }

        public static bool TryAddPermanentSingleton<T>() where T : Singleton, new()
        {
            T singleton;
            return TryAddPermanentSingleton(out singleton);
        }

        /// <summary>
        /// Returns true only when a new instance was created; otherwise it hands back the already
        /// registered one and returns false.
        /// </summary>
        public static bool TryAddPermanentSingleton<T>(out T singleton) where T : Singleton, new()
        {
            if (!permanentSingletons.ContainsKey<T>())
            {
                singleton = new T();
                Add(singleton, true);
                return true;
            }
            else
            {
                singleton = Get<T>();
                return false;
            }
        }
    }
