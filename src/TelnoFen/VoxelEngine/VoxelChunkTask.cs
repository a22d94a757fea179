/*
 * Base class for one chunk pipeline step. The caller assigns a chunk, calls CollectData and
 * proceeds only on true, then calls Start, which runs Perform, then ReleaseData. ReadyState names
 * the chunk state at which a subclass may run, 0 by default.
 */
using System;
using System.Diagnostics;
using TelnoFen.Infrastructure;

namespace TelnoFen.VoxelEngine
{
    public class VoxelChunkTask : AsyncTask
    {
        public static event Action<VoxelChunk> SomethingWentWrong;
        /// <summary>
        /// When set, subclasses skip the real work but still move chunk states forward.
        /// </summary>
        public static bool dummyMode;

        public VoxelChunk Chunk;
        public bool tryPassToNextQueue;
        public bool background;

        protected VoxelManager voxelManager_;

        // Not done
        internal bool virgin;
        internal ThreadHolder threadHolder;

        public virtual int ReadyState => 0;

        public VoxelChunkTask()
        {
            virgin = true;
            SingletonManager.Get(out voxelManager_);
        }

        // Set as active chunk
        public void Assign(VoxelChunk chunk)
        {
            Chunk = chunk;
        }

        // Process a chunk async
        public override void Start()
        {
            try
            {
                Perform();
            }
            catch (Exception e)
            {
                // Set state to unusable. Sorry.
                if (!Chunk.HasMap)
                {
                    Chunk.UpdateState(VoxelChunkState.Null);
                }

                // Placeholder {1} takes the task type name and {0} the chunk.
                Log.Error("Unable to perform task {1} for {0}", Chunk, GetType().Name);
                Log.Error(e.Message + " " + e.StackTrace);

                SomethingWentWrong?.Invoke(Chunk);
            }
            finally
            {
                Complete();
            }
        }

        private void CompleteAsync()
        {
            // End subscription
            ProfilerBridge.intance.UpdateAction = null;
            ProfilerBridge.intance.UpdateCompleteAction = null;
            Complete();
        }

        protected virtual void Perform()
        {

        }

        /// <summary>
        /// The default lets the task run with nothing to gather.
        /// </summary>
        public virtual bool CollectData()
        {
            return true;
        }

        public virtual void ReleaseData()
        {

        }
    }
}
