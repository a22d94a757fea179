/*
 * Drives the chunk life cycle around the player. A 100 ms timer runs UpdateStatus off the main
 * thread: it marks chunks visible by horizontal distance, feeds visible chunks and their
 * neighbours into chained task queues (load, find light, spread light, render, flush), and starts
 * the auto-start queues on each safe thread slot. The Unity Update hook moves the view point,
 * flushes finished meshes, clears hidden meshes and re-renders edited chunks synchronously. Chunks
 * that leave view move through a lock-guarded clear queue from the timer thread to the main
 * thread. Init must build the queues before Start. OnThreadStop and Dispose stop the timer and
 * queues.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.VoxelEngine.Lighting;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using UnityEngine;
using Timer = System.Timers.Timer;

namespace TelnoFen.VoxelEngine {
    public class VoxelEnviromentRuntime : Singleton {

        /// <summary>
        /// Filled on the timer thread by CheckChunkState and drained on the main thread by
        /// TryClearMesh; every access is under a Monitor lock on the queue.
        /// </summary>
        Queue<VoxelChunk> chunksToClear_;
        VoxelEnviromentTaskQueue flushQueue_;
        /// <summary>
        /// Starts at float.MinValue so the first distance check against a real position comes out
        /// far above 4.
        /// </summary>
        Vector3 lastPlayerPosition_ = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Vector3 playerPosition3D_;
        /// <summary>
        /// Ordered by pipeline stage, with flush last. The first two entries are load and find
        /// light in async mode, but find light and spread light in sync mode.
        /// </summary>
        VoxelEnviromentTaskQueue[] queues_;
        Timer updateStatusInterval_;
        /// <summary>
        /// 1 while a status update runs; taken with Interlocked, as the timer and failing workers
        /// both start updates.
        /// </summary>
        int updatingStatus_;
        PlayerManager playerManager_;
        Vector2 playerPosition2D_;
        ThreadManager threadManager_;
        UnityEvent unityEvent_;
        LightWorker updateLightWorker_;
        VoxelEnviroment voxelEnviroment_;
        VoxelManager voxelManager_;
        /// <summary>
        /// Compared with the horizontal distance from each chunk's midpoint to the view point; set
        /// in OnDataLoaded.
        /// </summary>
        int visibilityRange;

        public VoxelEnviromentRuntime() { }
        
        public override void Init() {
            updateLightWorker_ = new LightWorker();
            SingletonManager.TryGet(out playerManager_);
            SingletonManager.Get(out unityEvent_);
            SingletonManager.Get(out threadManager_);
            SingletonManager.Get(out voxelManager_);
            SingletonManager.Get(out voxelEnviroment_);

            GameObject holder = new GameObject("ProfilerBridge");
            holder.AddComponent<ProfilerBridge>();

            InitQueues();

            PrebakePools();
        }
        public override void OnDataLoaded() {
            visibilityRange = CompileConstants.MOBILE ? 
                MagicCraft.Content.ContentMap.VoxelSettings.visibilityDistanceMobile
                : 
                MagicCraft.Content.ContentMap.VoxelSettings.visibilityDistancePC;
        }

        /// <summary>
        /// Player control stays off until Start has run the first forced status update.
        /// </summary>
        public override void OnLogicLoaded() {

            if (playerManager_ != null) {
                playerManager_.PlayerController.SetEnabledPlease(this, false);
            }
           
        }

        public override void OnThreadStop() {
            Log.Info("StopUpdateInterval");
            StopUpdateInterval();

            if (queues_ != null) {
                for (int i = 0; i < queues_.Length; i++) {
                    queues_[i].enabled = false;
                }
            }
        }

        private void PrebakePools() {

            // Holds 750 cleared chunk maps and one light worker and one renderer per thread before
            // play starts; the collection afterwards removes garbage made while filling them.
            PreabakePool<VoxelByteArray>(750, VoxelChunk.mapPool, FillMap);
            PreabakePool<LightWorker>(threadManager_.TotalCount, voxelManager_.LightCalculationPool);
            PreabakePool<VoxelChunkRenderer>(threadManager_.TotalCount, voxelManager_.Renderer.pool);

            GC.Collect();
        }

        static void FillMap(VoxelByteArray map) {
            map.Clear();
        }

        /// <summary>
        /// Takes all count objects before releasing any, so no Get within the loop can return an
        /// object released earlier in it. The optional action prepares each object before it goes
        /// back.
        /// </summary>
        private void PreabakePool<T>(int count, ThreadObjectPool<T> pool, Action<T> action  = null) where T : new() {

            List<T> objects = new List<T>();

            for (int i = 0; i < count; i++) {
                var obj = pool.Get();
                if(action != null) {
                    action(obj);
                }
                objects.Add(obj);
            }

            for (int i = 0; i < count; i++) {
                pool.Release(objects[i]);
            }

            objects.Clear();
        }

        public override void Dispose() {

            // Detaches the failure handler first, then stops the timer, so no new status update
            // starts while the queues are disposed.
            VoxelChunkTask.SomethingWentWrong -= HandleSomethingWentWrong;
            
            StopUpdateInterval();

            if (queues_ != null) {
                for (int i = 0; i < queues_.Length; i++) {
                    queues_[i].Dispose();
                }
            }
            ObjectPool.ClearAll();
        }

        void StopUpdateInterval() {
            if (updateStatusInterval_ != null) {
                // Tick is detached before the timer stops, and the field is nulled so a second
                // call does nothing.
                updateStatusInterval_.Elapsed -= Tick;
                updateStatusInterval_.Stop();
                updateStatusInterval_ = null;
            }
        }

        /// <summary>
        /// The flush queue never starts on its own; UnityUpdate starts it on slot 0, so chunks
        /// added here are flushed on the main thread.
        /// </summary>
        internal void AddToFlush(VoxelChunk chunk) {
            flushQueue_.TryAdd(chunk);
        }

        internal void Start() {
            
            // Sync mode has no load queue, so every chunk is moved through the loading states
            // straight to Loaded.
            if (voxelEnviroment_.loadSyncMode) {
                AssumeChunksLoaded();
            }

            VoxelChunkTask.SomethingWentWrong += HandleSomethingWentWrong;
            // Auto-reset timer that calls Tick every 100 ms.
            updateStatusInterval_ = new Timer(100) {
                AutoReset = true
            };
            updateStatusInterval_.Elapsed += Tick;
            updateStatusInterval_.Start();

            unityEvent_.Subscribe(UnityEventType.Update, UnityUpdate);

            // Sets the view point from the player before the forced update, so the first
            // visibility pass uses the real position.
            UnityUpdate();
            UpdateStatus(true);

            if (playerManager_ != null) {
                playerManager_.PlayerController.SetEnabledPlease(this, true);
            }
        }

        /// <summary>
        /// Called when a chunk task fails. In sync mode, or when the chunk has no map, the chunk is
        /// loaded fully on the calling thread; a forced status update then puts it back into the
        /// pipeline.
        /// </summary>
        void HandleSomethingWentWrong(VoxelChunk chunk) {
            if (voxelEnviroment_.loadSyncMode || !chunk.HasMap) {
                LoadChunkTask loadChunkTask = new LoadChunkTask();
                loadChunkTask.FullProcess(chunk);
            }
            UpdateStatus(true);
        }

        void AssumeChunksLoaded() {
            for (int i = 0; i < voxelManager_.map.Length; i++) {
                VoxelChunk chunk = voxelManager_.map[i];
                // Only chunks still in Null are moved; each step goes through the intermediate
                // states in order.
                if (chunk.State == VoxelChunkState.Null) {
                    chunk.UpdateState(VoxelChunkState.ReadyToLoad);
                    chunk.UpdateState(VoxelChunkState.Loading);
                    chunk.UpdateState(VoxelChunkState.Loaded);
                }
            }
        }

        void CheckChunkState(VoxelChunk chunk) {

            if (chunk.visible) {
                //check queues
                for (int i = 0; i < queues_.Length; i++) {
                    if (queues_[i].allowAutoAdd) {
                        // The last flag is true only for chunks more than 16 units from the view
                        // point.
                        queues_[i].TryAdd(chunk, true, chunk.distance > 16);
                    }
                }
            } else if (chunk.Is(VoxelChunkState.Rendered)) {
                // The state changes before the enqueue, so a chunk waiting to be cleared is no
                // longer Rendered and is not queued again by later passes.
                chunk.UpdateState(VoxelChunkState.ReadyToClear);
                try {
                    Monitor.Enter(chunksToClear_);
                    chunksToClear_.Enqueue(chunk);
                } finally {
                    Monitor.Exit(chunksToClear_);
                }
            }
        }

        /// <summary>
        /// Visibility uses the horizontal distance from the stored 2D view point; the
        /// playerPosition argument is not read.
        /// </summary>
        void CheckVisibilityByDistance(Vector3 playerPosition) {

            //list neighbors
            for (int i = 0; i < voxelManager_.map.Length; i++) {
                VoxelChunk chunk = voxelManager_.map[i];
                Vector2 p = new Vector2(chunk.WorldPositionMid.x, chunk.WorldPositionMid.z);
                chunk.distance = Vector2.Distance(p, playerPosition2D_);
                chunk.visible = chunk.distance < visibilityRange;
                CheckChunkState(chunk);
            }

            // In async mode, chunks that are not needed have their map freed and go back to Null,
            // so the load queue can fetch them again later.
            if (!voxelEnviroment_.loadSyncMode) {
                for (int i = 0; i < voxelManager_.map.Length; i++) {
                    VoxelChunk chunk = voxelManager_.map[i];
                    if (ChunkIsUseless(chunk)) {
                        chunk.Empty = false;
                        chunk.UpdateState(VoxelChunkState.Null);
                        chunk.DisposeMap();
                    }
                }
            }
        }

        /// <summary>
        /// Links each queue to the next one through the last SetUp argument: load, then find light,
        /// spread light, render and flush. Sync mode omits the load queue. The working queues may
        /// run as many tasks as the safe thread count.
        /// </summary>
        void InitQueues() {

            VoxelChunkTask.dummyMode = false;

            flushQueue_ = new VoxelEnviromentTaskQueue<FlushChunkTask>();
            flushQueue_.SetUp(VoxelChunkState.ReadyToFlushMesh, ChunkState.Unset, false);
            flushQueue_.allowAutoStart = false;
            flushQueue_.allowAutoAdd = false;
            flushQueue_.allowBackground = false;

            var count = threadManager_.SafeCount;

            var rendererQueue = new VoxelEnviromentTaskQueue<RenderChunkTask>();
            rendererQueue.maxLocalTaskCount = count;
            rendererQueue.SetUp(VoxelChunkState.LightSpread, VoxelChunkState.ReadyToRender, true, flushQueue_);

            var spreadQueue = new VoxelEnviromentTaskQueue<SpreadLightTask>();
            spreadQueue.maxLocalTaskCount = count;
            spreadQueue.SetUp(VoxelChunkState.LightFound, VoxelChunkState.ReadyToSpreadLight, true, rendererQueue);

            var dayLightQueue = new VoxelEnviromentTaskQueue<FindLightTask>();
            dayLightQueue.maxLocalTaskCount = count;
            dayLightQueue.SetUp(VoxelChunkState.Loaded, VoxelChunkState.ReadyToApplyLogic, true, spreadQueue);

            if (voxelEnviroment_.loadSyncMode) {

                queues_ = new VoxelEnviromentTaskQueue[4];
                queues_[0] = dayLightQueue;
                queues_[1] = spreadQueue;
                queues_[2] = rendererQueue;
                queues_[3] = flushQueue_;

            } else {

                var loadQueue = new VoxelEnviromentTaskQueue<LoadChunkTask>();
                loadQueue.maxLocalTaskCount = count;
                loadQueue.SetUp(VoxelChunkState.Null, VoxelChunkState.ReadyToLoad, false, dayLightQueue);

                queues_ = new VoxelEnviromentTaskQueue[5];
                queues_[0] = loadQueue;
                queues_[1] = dayLightQueue;
                queues_[2] = spreadQueue;
                queues_[3] = rendererQueue;
                queues_[4] = flushQueue_;
            }
            chunksToClear_ = new Queue<VoxelChunk>();
        }

        /// <summary>
        /// Offers the eight horizontal neighbours of every visible chunk to the first two queues,
        /// even when those neighbours are not visible, so light data near the edge of view is
        /// available. Keys outside index 0..4095 are skipped.
        /// </summary>
        void LoadNeighboursIfNessesary() {
            //list neighbors
            for (int i = 0; i < voxelManager_.map.Length; i++) {
                var chunk = voxelManager_.map[i];
                if (chunk.visible) {
                    //take lightmaps from neibours 
                    for (int nIndex = 0; nIndex < VoxelKey.Neighbours.Length; nIndex++) {
                        VoxelKey n = chunk.ChunkKey + VoxelKey.Neighbours[nIndex];
                        int index = VoxelMath.KeyToIndexHex(n);
                        if (index >= 0 && index < 4096) {
                            VoxelChunk nChunk = voxelManager_.map[index];
                            queues_[0].TryAdd(nChunk, false, true);
                            queues_[1].TryAdd(nChunk, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread. It skips the tick while an update is in progress, and resets the
        /// flag if UpdateStatus throws so later ticks can run.
        /// </summary>
        void Tick(object sender, ElapsedEventArgs e) {
            bool lockTaken = false;
            try {
                
                if (updatingStatus_ == 0) {
                    Monitor.Enter(this, ref lockTaken);
                    UpdateStatus();
                }

            } catch (Exception ex) {
                Log.Exception(ex);
                updatingStatus_ = 0;
            } finally {
                if (lockTaken) {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Clears the views of at most two chunks per frame to spread the work. Chunks with no
        /// views are still dequeued but do not count toward the two.
        /// </summary>
        void TryClearMesh() {
            try {
                Monitor.Enter(chunksToClear_);

                int counter = 0;
                while (chunksToClear_.Count > 0 && counter < 2) {
                    var chunk = chunksToClear_.Dequeue();
                    if (chunk.views != null && chunk.views.Count > 0) {
                        chunk.ClearView(false);
                        counter++;
                    }

                    // In async mode an unneeded chunk drops its map; otherwise the chunk goes back
                    // to LightSpread so the render queue can build it again when it is visible.
                    if (!voxelEnviroment_.loadSyncMode && ChunkIsUseless(chunk)) {
                        chunk.UpdateState(VoxelChunkState.Null);
                        chunk.DisposeMap();
                    } else {
                        chunk.UpdateState(VoxelChunkState.LightSpread);
                    }
                }
            } finally {
                Monitor.Exit(chunksToClear_);
            }
        }

        /// <summary>
        /// Rebuilds edited chunks (ReadyToUpdate) on the main thread within the same frame,
        /// stepping them through each state in order up to LightSpread before the synchronous
        /// render and flush.
        /// </summary>
        void TryUpdate() {

            for (int i = 0; i < voxelManager_.map.Length; i++) {
                VoxelChunk chunk = voxelManager_.map[i];
                if (chunk.Is(VoxelChunkState.ReadyToUpdate)) {

                    chunk.UpdateState(VoxelChunkState.Loaded);
                    chunk.UpdateState(VoxelChunkState.ReadyToApplyLogic);

                    bool changed = false;

                    if (changed) {
                        FindLightTask findLightTask = new FindLightTask();
                        findLightTask.Assign(chunk);
                        findLightTask.Start();
                        chunk.UpdateState(VoxelChunkState.ReadyToSpreadLight);

                        SpreadLightTask spreadLightTask = new SpreadLightTask() {
                            checkNeighbours = false
                        };
                        spreadLightTask.Assign(chunk);
                        spreadLightTask.CollectData();
                        spreadLightTask.Start();
                        spreadLightTask.ReleaseData();
                    } else {
                        chunk.UpdateState(VoxelChunkState.ApplyingLogic);
                        chunk.UpdateState(VoxelChunkState.LogicApplied);
                        chunk.UpdateState(VoxelChunkState.ReadyToFindLight);
                        chunk.UpdateState(VoxelChunkState.FindingLight);
                        chunk.UpdateState(VoxelChunkState.LightFound);
                        chunk.UpdateState(VoxelChunkState.ReadyToSpreadLight);
                        chunk.UpdateState(VoxelChunkState.SpreadingLight);
                        chunk.UpdateState(VoxelChunkState.LightSpread);

                        // A non-negative lastChangedVoxel is turned into a global key, daylight is
                        // recomputed around it, and then it is reset to -1 so it is handled only
                        // once.
                        if(chunk.lastChangedVoxel >= 0) {
                            var voxelKey = VoxelMath.Index3DToGlobalKey(i, chunk.lastChangedVoxel);
                            updateLightWorker_.RecomputeDay(voxelKey, chunk.lastChangedVoxel);
                            chunk.lastChangedVoxel = -1;

                        }
                    }

                    voxelManager_.Renderer.RenderAndFlushSync(chunk);
                }
            }

        }

        /// <summary>
        /// Moves the view point half a chunk ahead of the player along the horizontal facing. For
        /// example, facing +x with a half size of 8 moves (10, y, 20) to (18, y, 20), so chunks
        /// ahead load first.
        /// </summary>
        void UnityUpdate() {
            if (playerManager_ != null) {
                playerPosition3D_ = playerManager_.PlayerActor.GameObject.transform.position;

                var forward = playerManager_.PlayerActor.GameObject.transform.forward;
                forward.y = 0;
                forward.Normalize();
                forward *= voxelManager_.Settings.VoxelsChunkHalfSize;

                playerPosition3D_ += forward;

                playerPosition2D_ = new Vector2(playerPosition3D_.x, playerPosition3D_.z);
            }

            flushQueue_.TryStart(0);

            TryClearMesh();

            TryUpdate();
        }

        /// <summary>
        /// A chunk is unneeded only if it is hidden, not empty and idle, and no horizontal
        /// neighbour and no chunk in its column at any level is visible.
        /// </summary>
        bool ChunkIsUseless(VoxelChunk chunk) {

            if (!chunk.visible && !chunk.Empty && chunk.Is(VoxelChunkState.NotVisibleAndIdle, true)) {

                for (int i = 0; i < VoxelKey.Neighbours.Length; i++) {
                    VoxelKey n = chunk.ChunkKey + VoxelKey.Neighbours[i];
                    int index = VoxelMath.KeyToIndexHex(n);
                    if (index >= 0 && index < 4096) {
                        VoxelChunk nChunk = voxelManager_.map[index];
                        if (nChunk.visible) {
                            return false;
                        }
                    }
                }

                for (int yLvl = 0; yLvl < voxelManager_.Settings.LevelSizeY; yLvl++) {
                    VoxelKey n = new VoxelKey(chunk.ChunkKey.x, yLvl, chunk.ChunkKey.z);
                    int index = VoxelMath.KeyToIndexHex(n);
                    if (index >= 0 && index < 4096) {
                        VoxelChunk lChunk = voxelManager_.map[index];
                        if (lChunk.visible) {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        void UpdateStatus() {
            UpdateStatus(false);
        }

        /// <summary>
        /// The compare-exchange lets only one caller run at a time; other callers return at once.
        /// Visibility and queue sorting are redone only when the view point has moved more than 4
        /// units or force is set, but queue starts happen on every call.
        /// </summary>
        void UpdateStatus(bool force) {
            if (Interlocked.CompareExchange(ref updatingStatus_, 1, 0) == 0) {
                threadManager_.inProgressBy.SetEnable(this, true);

                float distance = Vector3.Distance(lastPlayerPosition_, playerPosition3D_);
                if (distance > 4 || force) {
                    lastPlayerPosition_ = playerPosition3D_;

                    CheckVisibilityByDistance(playerPosition3D_);
        
                    LoadNeighboursIfNessesary();

                    for (int i = 0; i < queues_.Length; i++) {
                        queues_[i].Sort();
                    }
                }

                // Goes from the last stage to the first, offering each auto-start queue one start
                // per safe thread slot, so later stages are offered thread slots before earlier
                // ones.
                for (int i = queues_.Length - 1; i >= 0; i--) {
                    VoxelEnviromentTaskQueue queue = queues_[i];

                    if (queue.allowAutoStart) {

                        for (int t = 0; t < threadManager_.SafeCount; t++) {
                            queue.TryStart(t);

                        }
                    }
                }
                updatingStatus_ = 0;
                threadManager_.inProgressBy.SetEnable(this, false);
            }
        }
    }
}
