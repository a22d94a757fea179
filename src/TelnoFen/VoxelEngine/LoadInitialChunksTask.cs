/*
 * Loads the chunks around the player at startup and reports progress until all of them are done.
 * Start subscribes Flush to Update and starts GetClosestChunks on a reserved thread.
 * GetClosestChunks builds a sorted task list and launches workers, which take the head of tasks_
 * under its lock. On the main thread, Flush runs the flush tasks whose chunks are ready. When both
 * lists are empty, or any chunk task fails, Break disposes and completes. Dispose and the workers
 * share the tasks_ lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
    public class LoadInitialChunksTask : ProgressableTask, IDisposable
    {
        public MapFile.VoxelMapFile mapFile;

        private VoxelManager voxelManager_;
        private PlayerManager playerManager_;
        private ThreadManager threadManager_;
        /// <summary>
        /// Created with the task, so that Dispose can lock it before the worker fills it.
        /// </summary>
        private List<VoxelChunkTask> tasks_ = new List<VoxelChunkTask>();
        /// <summary>
        /// Workers increment this with Interlocked; progress is this count divided by tasksCount_.
        /// </summary>
        private int tasksCompleted_;
        private int tasksCount_;
        private Vector2 playerPosition2D_;
        private UnityEvent unityEvent_;
        /// <summary>
        /// Stays null until GetClosestChunks has filled it, and is set back to null by Dispose.
        /// </summary>
        private List<VoxelChunkTask> flush_;
        /// <summary>
        /// Collects the tasks flushed during one Flush call so they are removed only after the loop
        /// over flush_.
        /// </summary>
        private List<VoxelChunkTask> clear_;
        private bool disposed_;
        private ThreadHolder firstThread;
        private bool completed_;

        /// <summary>
        /// Clears every object pool and requires a VoxelManager. The player manager may be missing,
        /// for example in a map editor.
        /// </summary>
        public LoadInitialChunksTask()
        {
            ObjectPool.ClearAll();

            SingletonManager.Get(out voxelManager_);

            // Not required, for mapeditor etc
            SingletonManager.TryGet(out playerManager_);

            SingletonManager.TryGet(out threadManager_);

            disposed_ = false;
        }

        public override float Weight => 10;

        /// <summary>
        /// Holding the tasks_ lock, it unsubscribes Flush and the failure handler, releases all
        /// threads and empties the lists. disposed_ is set in finally, so a second call does
        /// nothing and workers stop at their next check.
        /// </summary>
        public void Dispose()
        {
            if (!disposed_)
            {
                try
                {
                    Monitor.Enter(tasks_);

                    if (unityEvent_ != null)
                    {
                        unityEvent_.Unsubscribe(UnityEventType.Update, Flush);
                    }
                    VoxelChunkTask.SomethingWentWrong -= HandleSomethingWentWrong;

                    threadManager_.ReleaseAll();

                    tasks_.Clear();

                    if (flush_ != null)
                        flush_.Clear();

                    flush_ = null;

                }
                finally
                {
                    disposed_ = true;
                    Monitor.Exit(tasks_);
                }
            }
        }

        public override void Start()
        {
            // In profiler mode it completes at once and loads nothing.
            if (ThreadManager.profilerMode)
            {
                Complete();
                return;
            }

            VoxelChunkTask.SomethingWentWrong += HandleSomethingWentWrong;
            // Without a player manager, loading centres on the origin.
            var playerPosition3D = playerManager_ != null? playerManager_.PlayerActor.GameObject.transform.position : new Vector3();

            playerPosition2D_ = new Vector2(playerPosition3D.x, playerPosition3D.z);

            SingletonManager.Get(out unityEvent_);
            unityEvent_.Subscribe(UnityEventType.Update, Flush);

            if (threadManager_.TryReserve(out firstThread, true))
            {
                threadManager_.Start(firstThread, GetClosestChunks, false, "GetClosestChunks");
            }
            else
            {
                throw new Exception("Unable to get thread!");
            }
        }

        /// <summary>
        /// Converts chunk coordinates to a map index; only indices from 0 to 4095 get a task, and
        /// others are skipped without notice. The chunk is marked visible with distance 1.
        /// </summary>
        private void Add(List<VoxelChunkTask> tasks, VoxelChunkTask task, int x, int y, int z)
        {
            var index = VoxelMath.KeyToIndexHex(x, y, z);
            if (index >= 0 && index < 4096)
            {
                var chunk = voxelManager_.map[index];

                chunk.distance = 1;
                chunk.visible = true;
                task.Assign(chunk);
                tasks.Add(task);
            }
        }

        private void GetClosestChunks()
        {
            // loadZone 2 covers 5x5 columns and renderZone 1 covers 3x3, each LevelSizeY tall.
            // With LevelSizeY 4 that is up to 200 load and light tasks, 72 spread and render
            // tasks, and 36 flush tasks.
            var loadZone = 2;
            var renderZone = 1;

            // The cast and the division truncate toward zero, so x = -5 with ChunkSize 16 gives
            // chunk 0, not -1.
            var playerChunkX = (int)playerPosition2D_.x / voxelManager_.Settings.ChunkSize;
            var playerChunkZ = (int)playerPosition2D_.y / voxelManager_.Settings.ChunkSize;

            // Flush runs every frame meanwhile and ends the load once both lists are empty, so
            // flush_ is set only when filled.
            var flush = new List<VoxelChunkTask>();
            clear_ = new List<VoxelChunkTask>();

            // Adding load and find light
            for (int i = -loadZone; i <= loadZone; i++)
            {
                for (int j = -loadZone; j <= loadZone; j++)
                {
                    for (int k = 0; k < voxelManager_.Settings.LevelSizeY; k++)
                    {
                        Add(tasks_, new LoadChunkTask(), i + playerChunkX, k, j + playerChunkZ);
                        Add(tasks_, new FindLightTask(), i + playerChunkX, k, j + playerChunkZ);
                    }
                }
            }

            for (int i = -renderZone; i <= renderZone; i++)
            {
                for (int j = -renderZone; j <= renderZone; j++)
                {
                    for (int k = 0; k < voxelManager_.Settings.LevelSizeY; k++)
                    {
                        Add(tasks_, new SpreadLightTask(), i + playerChunkX, k, j + playerChunkZ);
                        Add(tasks_, new RenderChunkTask(), i + playerChunkX, k, j + playerChunkZ);

                        Add(flush, new FlushChunkTask(), i + playerChunkX, k, j + playerChunkZ);
                    }
                }
            }

            flush_ = flush;
            tasksCount_ = tasks_.Count;
            tasksCompleted_ = 0;

            // Sorting by ReadyState puts earlier pipeline stages first. List.Sort is unstable, so
            // tasks with the same ReadyState may be reordered.
            tasks_.Sort((VoxelChunkTask a, VoxelChunkTask b) => a.ReadyState.CompareTo(b.ReadyState));
            threadManager_.Release(firstThread);

            var counter = 0;
            // Starts a worker on each thread it can reserve while tasks remain, and returns once
            // no thread can be reserved.
            while (tasks_.Count > 0)
            {
                if (threadManager_.TryReserve(out var th, false))
                {
                    threadManager_.Start(th, LoadClosestChunks, false, "LoadClosestChunks " + (++counter));
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Each worker looks only at tasks_[0], runs it when the chunk sits at the state before the
        /// task's ReadyState, and repeats until the list is empty or the task is disposed.
        /// </summary>
        private void LoadClosestChunks()
        {
            try
            {
                while (!disposed_ && tasks_.Count > 0)
                {

                    try
                    {
                        if (disposed_) 
                            break;

                        Monitor.Enter(tasks_);
                        if (tasks_.Count == 0) 
                            break;

                        var targetTask = tasks_[0];

                        if(targetTask == null)
                            continue;

                        // If ReadyState were 8, the chunk would have to be at state 4.
                        var currentReady = targetTask.ReadyState >> 1;
                        // A task that is not ready stays at the head and is retried. continue
                        // skips the progress count, and finally releases the lock.
                        if (targetTask.Chunk.State != currentReady)
                        {
                            continue;
                        }

                        // CollectData runs under the lock. On success the task is removed and the
                        // lock released before the work, so other workers can proceed meanwhile.
                        if (targetTask.CollectData())
                        {
                            tasks_.RemoveAt(0);

                            Monitor.Exit(tasks_);

                            targetTask.Chunk.UpdateState(targetTask.ReadyState);
                            targetTask.Start();
                            targetTask.ReleaseData();
                        }
                        else
                            continue;
                    }
                    catch(Exception e)
                    {
                        // Emptying both lists lets the next Flush call end the load through Break.
                        Log.Exception(e);
                        tasks_.Clear();
                        flush_.Clear();
                        break;
                    }
                    finally
                    {
                        // Releases the lock only if this thread still holds it, which covers the
                        // break and continue exits.
                        if (Monitor.IsEntered(tasks_))
                            Monitor.Exit(tasks_);
                    }

                    // Counted only after a task has actually run. Progress stops being reported
                    // once it reaches 1.
                    Interlocked.Increment(ref tasksCompleted_);
                    var progress = tasksCompleted_ / (float)tasksCount_;

                    // if we came to end already - goodbye
                    if(Progress < 1f)
                        ReportProgress(progress);
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                Break();
            }
        }

        /// <summary>
        /// Can run on a worker thread, from the failure event, or from Update. Dispose makes every
        /// call after the first do nothing there, although the rest of the method still runs.
        /// </summary>
        private void Break()
        {
            Dispose();
            ObjectPool.ClearAll();

            GC.Collect();

            ReportProgress(1);
            Complete();
        }

        /// <summary>
        /// Called on every Update. Each flush task whose chunk is at ReadyToFlushMesh and whose
        /// CollectData succeeds is run fully on this thread. It is then removed after the loop, so
        /// the list is never changed while being iterated.
        /// </summary>
        private void Flush()
        {
            if (flush_ != null)
            {
                for (int i = 0; i < flush_.Count; i++)
                {
                    var t = flush_[i];
                    if (t.Chunk.Is(VoxelChunkState.ReadyToFlushMesh, false))
                    {
                        if (t.CollectData())
                        {
                            t.Start();
                            t.ReleaseData();
                            clear_.Add(t);
                        }
                    }
                }

                for (int i = 0; i < clear_.Count; i++)
                {
                    flush_.Remove(clear_[i]);
                }

                clear_.Clear();

                // if we came to end already - goodbye
                if (flush_.Count == 0 && tasks_.Count == 0)
                {
                    Break();
                }
            }
        }

        /// <summary>
        /// A failure in any chunk task ends the initial load.
        /// </summary>
        private void HandleSomethingWentWrong(VoxelChunk chunk)
        {
            Break();
        }
    }
}
