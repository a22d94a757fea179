/*
 * Runs work handed over from worker threads (finished downloads, finished unzips) on the main
 * thread, in the next frame's Update of one hidden, permanent object. Ensure must be called from
 * the main thread before work is posted.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace TelnoFen.Infrastructure.FileSystem
{
    internal class MainThreadPump : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> pending_ = new ConcurrentQueue<Action>();
        private static MainThreadPump instance_;

        public static void Ensure()
        {
            if (instance_ != null)
                return;

            var holder = new GameObject("MainThreadPump");
            DontDestroyOnLoad(holder);
            instance_ = holder.AddComponent<MainThreadPump>();
        }

        public static void Post(Action action)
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
