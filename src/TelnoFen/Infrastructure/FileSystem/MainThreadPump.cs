/*
 * Runs work handed over from worker threads (finished downloads, finished unzips) on the main
 * thread, in the next frame's Update of one hidden, permanent object. The worker posts to the pump
 * that Current gave on the main thread when the work began, so work of a scene that has been torn
 * down since (the pump destroyed with it) never runs in the next one.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace TelnoFen.Infrastructure.FileSystem
{
    internal class MainThreadPump : MonoBehaviour
    {
        private readonly ConcurrentQueue<Action> pending_ = new ConcurrentQueue<Action>();
        private static MainThreadPump instance_;

        public static MainThreadPump Current
        {
            get
            {
                if (instance_ == null)
                {
                    var holder = new GameObject("MainThreadPump");
                    DontDestroyOnLoad(holder);
                    instance_ = holder.AddComponent<MainThreadPump>();
                }
                return instance_;
            }
        }

        public void Post(Action action)
        {
            pending_.Enqueue(action);
        }

        private void Update()
        {
            Action action;
            while (pending_.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }
        }
    }
}
