/*
 * Mutable event data describing one voxel change. It holds the wrapped voxel, its previous value,
 * its global key, its index inside the chunk and, separately, an item id. Callers build one
 * instance and fill it through one of the update methods.
 */
using System;

namespace TelnoFen.VoxelEngine
{
    public class VoxelEventArgs : EventArgs
    {
        public VoxelEventArgs()
        {

        }

        public ushort PreviousValue { get; private set; }

        public VoxelWrap Voxel { get; private set; }

        public VoxelKey GlobalKey { get; private set; }

        public int LocalIndex3D { get; private set; }

        public ushort ArticulId { get; private set; }

        public void Update(ushort articulId)
        {
            this.ArticulId = articulId;
        }

        /// <summary>
        /// GlobalKey is the chunk's WorldPositionMin plus the offset decoded from the local index.
        /// When the voxel or its parent chunk is null, GlobalKey keeps its previous value, which is
        /// the default key on a fresh instance.
        /// </summary>
        public void Update(VoxelWrap voxel, ushort previousValue, int localIndex3D)
        {
            this.Voxel = voxel;
            if (this.Voxel != null && this.Voxel.parent != null)
            {
                this.GlobalKey = voxel.parent.WorldPositionMin + VoxelMath.IndexToKeyHex(localIndex3D);
            }
            this.LocalIndex3D = localIndex3D;
            this.PreviousValue = previousValue;
        }

        /// <summary>
        /// The key is taken as given and the local index is read from the voxel, so voxel must not
        /// be null here.
        /// </summary>
        public void UpdateGlobal(VoxelWrap voxel, ushort previousValue, VoxelKey globalKey)
        {
            this.Voxel = voxel;
            this.GlobalKey = globalKey;
            this.LocalIndex3D = voxel.Index3D;
            this.PreviousValue = previousValue;
        }
    }

}
