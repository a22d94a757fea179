/*
 * Represents one chunk of the voxel world. It borrows a pooled VoxelByteArray map only while it
 * holds blocks, and its pipeline state is kept as a VoxelChunkState flag. Reads and writes go
 * through VoxelWrap pointed at that map. Lookups that step past the chunk's edge are passed to
 * VoxelManager to find the neighbouring chunk. Block edits can record themselves in dif, mark this
 * chunk and its rendered neighbours for update, and trigger relighting. Meshes are held as pooled
 * VoxelChunkView objects. An optional debug cube, refreshed on Unity's Update event, shows the
 * state in the scene.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

using TelnoFen.VoxelEngine.Lookup;
using TelnoFen.Infrastructure;
using System.Diagnostics;
using TelnoFen.MagicCraft.Particles;

namespace TelnoFen.VoxelEngine
{
    /// <summary>
    /// Per-voxel record for dif. Either field stays null when that part was never changed.
    /// </summary>
    public class VoxelHolder
    {
        public ushort? value;
        public byte? rotation;
    }

    public class VoxelChunk : IDisposable, IEquatable<VoxelChunk>
    {
        /// <summary>
        /// Index of the voxel most recently written through SetVoxel while a map was present; -1
        /// until then.
        /// </summary>
        public int lastChangedVoxel = -1;
        /// <summary>
        /// One instance is shared by all chunks, and each result from
        /// GetClosestVoxelToWorldPosition or CheckNeighbour overwrites it. A caller must copy what
        /// it needs before the next query.
        /// </summary>
        private static VoxelEventArgs voxelEventArgsPool_ = new VoxelEventArgs();

        /// <summary>
        /// Reused by SetVoxel so that writes don't allocate a wrap each time.
        /// </summary>
        private VoxelWrap SetVoxelWrap = new VoxelWrap();

        public static ThreadObjectPool<VoxelByteArray> mapPool = new ThreadObjectPool<VoxelByteArray>();
        private VoxelByteArray map;

        public int Index3D { get; private set; }
        public VoxelKey ChunkKey { get { return VoxelMath.IndexToKeyHex(Index3D); } }

        public Vector3 WorldPositionMax { get; private set; }
        public Vector3 WorldPositionMid { get; private set; }
        public Vector3 WorldPositionMin { get; private set; }

        public int State { get; private set; }
        public bool Disposed { get; private set; }
        public VoxelManagerSettings settings { get; private set; }

        /// <summary>
        /// Created lazily by SetVoxel when saveToDif is set; it records, per voxel index, the last
        /// value and rotation written.
        /// </summary>
        public Array3D<VoxelHolder> dif;

        public bool HasMap
        {
            get { return map != null; }
        }
        public bool Empty { get; set; }

        public float distance;

        protected int chunkSize_;
        protected int currentMeshHolder_;
        protected VoxelKey currentVoxelKey_;
        public List<VoxelChunkView> views;
        protected VoxelManager voxelManager_;
        internal bool visible;

        #region Debug
        private static bool addDebugBox_ = false;
        private GameObject debugGameObject;
        bool needToUpdateDebugName_;
        #endregion


        /// <summary>
        /// Может ли чанк взаимодействовать с игроком
        /// тобиш его полигоны всегда участвуют в рейкасте
        /// </summary>
        /// <value><c>true</c> if interactive; otherwise, <c>false</c>.</value>
        public bool Interactable
        {
            // True for Empty chunks and for any state numerically at or above Rendered (65536):
            // Rendered, ReadyToClear, ReadyToUpdate, ReadyToGenerate and Generate.
            get
            {
                return Empty || State >= VoxelChunkState.IsInteractive;
            }
        }


        internal void GetVoxel(int voxelIndex3D, VoxelWrap wrap)
        {
            wrap.set(this, map, voxelIndex3D);
        }

        /// <summary>
        /// Turns a world voxel key into this chunk's local index by subtracting the chunk origin.
        /// Example: with ChunkKey (1,0,0) and chunkSize_ 16, the global key (18,3,4) becomes local
        /// (2,3,4).
        /// </summary>
        public int GlobalKey2Index(VoxelKey GlobalKey)
        {
            VoxelKey localKey = GlobalKey - ChunkKey * chunkSize_;
            return VoxelMath.KeyToIndexHex(localKey);
        }



        public bool ContainsWorldPosition(Vector3 worldPosition)
        {
            // Both bounds are inclusive, so a point on a shared face counts as inside both chunks.
            return (WorldPositionMin.x <= worldPosition.x && worldPosition.x <= WorldPositionMax.x
                && WorldPositionMin.y <= worldPosition.y && worldPosition.y <= WorldPositionMax.y
                && WorldPositionMin.z <= worldPosition.z && worldPosition.z <= WorldPositionMax.z);
        }

        public void UpdateState(int newState)
        {
            State = newState;
            needToUpdateDebugName_ = true;
        }

        /// <summary>
        /// Same effect as UpdateState; TryUpdateNeighbour uses it to set the state of another
        /// chunk.
        /// </summary>
        void SetState(int newState)
        {
            State = newState;
            needToUpdateDebugName_ = true;
        }

        /// <summary>
        /// Runs on every Update while the debug box exists, but changes the box only after a state
        /// change has raised the flag. The box is shown only below IsInteractive. Its scale is 16
        /// minus WhatPowerOfTwo(State), times 0.2.
        /// </summary>
        void UpdateName()
        {
            if (needToUpdateDebugName_)
            {
                needToUpdateDebugName_ = false;
                debugGameObject.name = String.Format("{0}: {1}", ChunkKey, VoxelChunkState.ToString(State));
                debugGameObject.SetActive(State < VoxelChunkState.IsInteractive);
                int scale = 16 - TelnoFen.Utils.EnumUtils.WhatPowerOfTwo(State);
                debugGameObject.transform.localScale = new Vector3(scale, scale, scale) * 0.2f;
            }
        }

        public VoxelChunk(VoxelManagerSettings settings, int index3D)
        {
            State = VoxelChunkState.Null;
            this.Index3D = index3D;
            this.settings = settings;
            chunkSize_ = this.settings.ChunkSize;
            // ChunkKey is in chunk units, so multiplying by chunkSize_ gives the world-space
            // minimum corner. Mid and Max add the half and full chunk size from settings.
            WorldPositionMin = (ChunkKey * chunkSize_).ToVector3();
            WorldPositionMid = new Vector3(WorldPositionMin.x + this.settings.VoxelsChunkHalfSize, WorldPositionMin.y + this.settings.VoxelsChunkHalfSize, WorldPositionMin.z + this.settings.VoxelsChunkHalfSize);
            WorldPositionMax = new Vector3(WorldPositionMin.x + this.settings.VoxelsChunkSize, WorldPositionMin.y + this.settings.VoxelsChunkSize, WorldPositionMin.z + this.settings.VoxelsChunkSize);
            SingletonManager.Get(out voxelManager_);
            if (addDebugBox_)
            {
                debugGameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                debugGameObject.transform.SetParent(settings.parent.transform);
                debugGameObject.transform.position = WorldPositionMid;
                // The collider is removed so the debug cube can't take part in physics queries.
                Object.Destroy(debugGameObject.GetComponent<Collider>());
                SingletonManager.Get<UnityEvent>().Subscribe(UnityEventType.Update, UpdateName);
                needToUpdateDebugName_ = true;
            }
        }



        /// <summary>
        /// Writes a voxel's value and/or rotation. Null arguments leave that part unchanged. A
        /// non-zero value on an Empty chunk first allocates a map and relights the chunk; otherwise
        /// an Empty chunk has no map and only dif is recorded. When update is true, this chunk
        /// becomes ReadyToUpdate, block logic is notified, and each neighbour across the six faces
        /// is flagged if it is in another chunk in the exact Rendered state.
        /// </summary>
        public virtual void SetVoxel(int voxelIndex3D, ushort? value, bool saveToDif, bool update, byte? rotation = null)
        {
            if (Empty)
            {
                if (value.HasValue && value.Value != 0)
                {
                    SetEmpty(false);
                    RelightEmpty();
                }
            }

            if (map != null)
            {
                SetVoxelWrap.set(this, map, voxelIndex3D);
                lastChangedVoxel = voxelIndex3D;
                // Day light is cleared on every write, before the new value is stored.
                SetVoxelWrap.LightDay = false;
                if (value.HasValue)
                    SetVoxelWrap.Value = value.Value;
                if (rotation.HasValue)
                    SetVoxelWrap.Rotation = rotation.Value;

                if (update)
                {
                    UpdateState(VoxelChunkState.ReadyToUpdate);
                    VoxelKey key = VoxelMath.IndexToKeyHex(voxelIndex3D);
                    voxelManager_.BlockLogic.NotifyNeibours(this, voxelIndex3D);
                    TryUpdateNeighbour(key, VoxelDirections.Right);
                    TryUpdateNeighbour(key, VoxelDirections.Left);
                    TryUpdateNeighbour(key, VoxelDirections.Up);
                    TryUpdateNeighbour(key, VoxelDirections.Down);
                    TryUpdateNeighbour(key, VoxelDirections.Forward);
                    TryUpdateNeighbour(key, VoxelDirections.Backward);
                }
            }
            if (saveToDif)
            {
                if (value.HasValue || rotation.HasValue)
                {
                    if (dif == null)
                        dif = new Array3D<VoxelHolder>();
                    // Earlier entries are merged rather than replaced. Example: a call with value
                    // 5 and a later call with only rotation 2 leave a holder with value 5 and
                    // rotation 2.
                    VoxelHolder holder = dif[voxelIndex3D];
                    if (holder == null)
                        holder = new VoxelHolder();
                    if (value.HasValue)
                        holder.value = value;
                    if (rotation.HasValue)
                        holder.rotation = rotation;
                    dif[voxelIndex3D] = holder;
                }

            }
        }




        /// <summary>
        /// Keeps Empty and map ownership in step: true returns the map to the pool, false takes a
        /// cleared one from it.
        /// </summary>
        internal void SetEmpty(bool empty)
        {
            if (empty)
            {
                if (HasMap)
                {
                    DisposeMap();
                }
            }
            else
            {
                if (!HasMap)
                {
                    Init(true);
                }
            }
            Empty = empty;
        }

        /// <summary>
        /// Only chunks that are Lighting.VoxelChunkLit get day light and light spread recalculated;
        /// other chunks skip this.
        /// </summary>
        void RelightEmpty()
        {
            var litMe = this as Lighting.VoxelChunkLit;
            if (litMe != null)
            {
                litMe.CalculateDayLight(false);
                litMe.CalculateLightsSpread();
            }
        }

        void TryUpdateNeighbour(VoxelKey key, byte side)
        {
            VoxelWrap neighbour = new VoxelWrap();
            GetNeighbour(neighbour, key, side);
            // Same-chunk neighbours are skipped because the caller already marked this chunk
            // ReadyToUpdate.
            if (neighbour != null && neighbour.parent != this)
            {
                // Compares by equality (filter false), so only a neighbour whose state is exactly
                // IsInteractive, equal to Rendered, is flagged.
                if (neighbour.parent.Is(VoxelChunkState.IsInteractive))
                {
                    neighbour.parent.SetState(VoxelChunkState.ReadyToUpdate);
                }
            }
        }

        /// <summary>
        /// With filter false, check must equal State exactly. With filter true, check is treated as
        /// a mask such as VoxelChunkState.InQueue and tested with EnumUtils.Contains.
        /// </summary>
        internal bool Is(int check, bool filter = false)
        {
            if (filter)
            {
                return TelnoFen.Utils.EnumUtils.Contains(check, State);
            }
            else
            {
                return check == State;
            }
        }

        public void Dispose()
        {
            DisposeMap();
            DisposeView();
            Disposed = true;
        }

        /// <summary>
        /// Returns the map to the shared pool and drops the reference, so later reads through
        /// GetVoxel receive a null map.
        /// </summary>
        public virtual void DisposeMap()
        {
            if (map != null)
            {
                mapPool.Release(map);
                map = null;
            }
        }




        /// <summary>
        /// A map that is already present is kept as is. A pooled map may hold another chunk's data,
        /// so Clear runs on every map taken from the pool.
        /// </summary>
        public void Init(bool updateValues)
        {
            if (map == null)
            {
                map = mapPool.Get();
                map.Clear();
            }
        }



        /// <summary>
        /// Converts a world point to local voxel coordinates. If that voxel's Visible flag equals
        /// visible, it returns that voxel. Otherwise it tries the face neighbours whose boundary
        /// the point lies exactly on, and returns null when none match. The returned object is the
        /// shared static instance.
        /// </summary>
        public VoxelEventArgs GetClosestVoxelToWorldPosition(Vector3 worldPosition, bool visible)
        {
            Vector3 pos = worldPosition - WorldPositionMin;
            int x = Floor(pos.x);
            int y = Floor(pos.y);
            int z = Floor(pos.z);
            currentVoxelKey_ = new VoxelKey(x, y, z);

            int index = VoxelMath.KeyToIndexHex(x, y, z);
            VoxelWrap voxel = new VoxelWrap(this, map, index);
            if (voxel.Visible == visible)
            {
                voxelEventArgsPool_.Update(voxel, voxel.Value, index);
                return voxelEventArgsPool_;
            }
            else
            {
                // Because x is floored, pos.x can equal x only on an integer coordinate, and x + 1
                // only when Floor clamped x down to ChunkWidth. The same holds on y and z. The
                // loop index i is passed to CheckNeighbour as the side.
                for (byte i = 0; i < 6; ++i)
                {
                    var cond =
                        i == 0 ? x + 1 == pos.x :
                        i == 1 ? x == pos.x :
                        i == 2 ? y + 1 == pos.y :
                        i == 3 ? y == pos.y :
                        i == 4 ? z + 1 == pos.z :
                                 z == pos.z;
                    if (cond)
                    {
                        VoxelEventArgs args;
                        if (CheckNeighbour(visible, i, out args))
                        {
                            return args;
                        }
                    }
                }
            }
            return null;
        }

        public void GetNeighbour(VoxelWrap wrap, VoxelKey key, byte boxSide)
        {
            GetNeighbour(wrap, key.x, key.y, key.z, boxSide);
        }

        /// <summary>
        /// Moves one step on the given side: Right lowers x, Left raises it, Up lowers y, Down
        /// raises it, Forward lowers z, Backward raises it. If the result is still inside this
        /// chunk, the wrap points here. Otherwise VoxelManager supplies the chunk on that side and
        /// the wrap points at its face voxel.
        /// </summary>
        public void GetNeighbour(VoxelWrap wrap, int x, int y, int z, byte boxSide)
        {
            switch (boxSide)
            {
                case VoxelDirections.Right: --x; break;
                case VoxelDirections.Left: ++x; break;
                case VoxelDirections.Up: --y; break;
                case VoxelDirections.Down: ++y; break;
                case VoxelDirections.Forward: --z; break;
                case VoxelDirections.Backward: ++z; break;
            }

            if (x >= 0 && x < chunkSize_
                && y >= 0 && y < chunkSize_
                && z >= 0 && z < chunkSize_)
            {
                GetVoxelAt(wrap, x, y, z);
            }
            else
            {
                var neighbour = voxelManager_.GetNeighbour(ChunkKey, boxSide);
                // A missing neighbour, one in the Null state or one without a map leaves the wrap
                // pointing at no map.
                if (neighbour == null || neighbour.Is(VoxelChunkState.Null) || !neighbour.HasMap)
                {
                    wrap.parent = neighbour;
                    wrap.set(this, null, 0);
                }
                else
                {
                    switch (boxSide)
                    {
                        // On the axis that left the chunk, the neighbour is read at
                        // settings.ChunkWidth or 0; the other two coordinates stay as given.
                        case VoxelDirections.Right: neighbour.GetVoxelAt(wrap, settings.ChunkWidth, y, z); break;
                        case VoxelDirections.Left: neighbour.GetVoxelAt(wrap, 0, y, z); break;
                        case VoxelDirections.Up: neighbour.GetVoxelAt(wrap, x, settings.ChunkWidth, z); break;
                        case VoxelDirections.Down: neighbour.GetVoxelAt(wrap, x, 0, z); break;
                        case VoxelDirections.Forward: neighbour.GetVoxelAt(wrap, x, y, settings.ChunkWidth); break;
                        case VoxelDirections.Backward: neighbour.GetVoxelAt(wrap, x, y, 0); break;
                    }

                }
            }
        }

        /// <summary>
        /// Uses the same stepping as GetNeighbour but returns only the chunk that holds the result,
        /// which is this chunk when the step stays inside.
        /// </summary>
        public VoxelChunk GetNeighbourChunk(int x, int y, int z, byte boxSide)
        {
            switch (boxSide)
            {
                case VoxelDirections.Right: --x; break;
                case VoxelDirections.Left: ++x; break;
                case VoxelDirections.Up: --y; break;
                case VoxelDirections.Down: ++y; break;
                case VoxelDirections.Forward: --z; break;
                case VoxelDirections.Backward: ++z; break;
            }

            if (x >= 0 && x < chunkSize_
                && y >= 0 && y < chunkSize_
                && z >= 0 && z < chunkSize_)
            {
                return this;
            }
            else
            {
                return voxelManager_.GetNeighbour(ChunkKey, boxSide);
            }
        }

        public void GetVoxelAt(VoxelWrap wrap, int x, int y, int z)
        {
            wrap.set(this, map, VoxelMath.KeyToIndexHex(x, y, z));
        }
        public void GetVoxelAt(VoxelWrap wrap, VoxelKey Key)
        {
            wrap.set(this, map, VoxelMath.KeyToIndexHex(Key.x, Key.y, Key.z));
        }

        public void GetVoxelAtWorldPosition(VoxelWrap wrap, Vector3 worldPosition)
        {
            Vector3 pos = worldPosition - WorldPositionMin;
            int x = Floor(pos.x);
            int y = Floor(pos.y);
            int z = Floor(pos.z);
            wrap.set(this, map, VoxelMath.KeyToIndexHex(x, y, z));
        }


        public void ClearView(bool force=false)
        {
            // Views are released only in the ReadyToClear state unless force is set.
            if (State == VoxelChunkState.ReadyToClear || force)
            {
                DisposeView();
            }
        }





        public override string ToString()
        {
            // Prints the WhatPowerOfTwo rank first, then the state name, then the chunk key.
            return String.Format("VoxelChunk [{1} {0} {2}]", VoxelChunkState.ToString(this.State), TelnoFen.Utils.EnumUtils.WhatPowerOfTwo(this.State), this.ChunkKey);
        }

        /// <summary>
        /// The list is created on first use. Chunk views get no collider, and each is named with
        /// the chunk key and its position in the list.
        /// </summary>
        public VoxelChunkView AddView()
        {
            if (this.views == null)
            {
                this.views = new List<VoxelChunkView>();
            }
            var view = VoxelChunkView.Create(settings.VoxelMaterial, settings.parent.transform, this.WorldPositionMin, this.settings.renderGraphics, false);
            view.GameObject.name = String.Format("VoxelChunk {0} ({1})", this.ChunkKey.ToString(), this.views.Count);
            this.views.Add(view);
            return view;
        }

        /// <summary>
        /// Finds the neighbour of currentVoxelKey_ on boxSide and, if its Visible flag matches,
        /// fills the shared args with that voxel. When the neighbour lies in another chunk, the key
        /// is moved by chunkSize_ on that axis into the neighbour's local coordinates. Example:
        /// with chunkSize_ 16, a key that stepped to -1 on x under Right becomes 15.
        /// </summary>
        private bool CheckNeighbour(bool visible, byte boxSide, out VoxelEventArgs args)
        {

            VoxelWrap voxelWrap = new VoxelWrap();
            GetNeighbour(voxelWrap, currentVoxelKey_, boxSide);
            if (voxelWrap != null && voxelWrap.Visible == visible && voxelWrap.parent != null)
            {
                VoxelKey key = this.currentVoxelKey_ + VoxelKey.Directions[boxSide];
                if (voxelWrap.parent != this)
                {
                    switch (boxSide)
                    {
                        case VoxelDirections.Right: key.x += chunkSize_; break;
                        case VoxelDirections.Left: key.x -= chunkSize_; break;
                        case VoxelDirections.Up: key.y += chunkSize_; break;
                        case VoxelDirections.Down: key.y -= chunkSize_; break;
                        case VoxelDirections.Forward: key.z += chunkSize_; break;
                        case VoxelDirections.Backward: key.z -= chunkSize_; break;
                    }
                }

                int index = VoxelMath.KeyToIndexHex(key);
                voxelEventArgsPool_.Update(voxelWrap, voxelWrap.Value, index);

                args = voxelEventArgsPool_;
                return true;
            }
            args = null;
            return false;
        }

        /// <summary>
        /// Returns every view to its pool and drops the list, so a later AddView starts a new one.
        /// </summary>
        private void DisposeView()
        {
            if (this.views != null)
            {
                for (int i = 0; i < this.views.Count; ++i)
                {
                    views[i].Release();
                }
                this.views.Clear();
                this.views = null;
            }
        }

        /// <summary>
        /// Clamps only from above, to ChunkWidth; negative results pass through unchanged.
        /// </summary>
        private int Floor(float value)
        {
            return Mathf.Min(Mathf.FloorToInt(value), settings.ChunkWidth);
        }



        /// <summary>
        /// Chunks are equal when their Index3D matches. other must not be null.
        /// </summary>
        public bool Equals(VoxelChunk other)
        {
            return Index3D == other.Index3D;
        }
    }
}
