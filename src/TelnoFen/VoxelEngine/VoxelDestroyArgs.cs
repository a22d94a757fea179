/*
 * Event data holding the global key of a voxel destroyed without dropping loot.
 */
using System;

namespace TelnoFen.VoxelEngine
{
    public class VoxelDestroyArgs : EventArgs
    {
        public VoxelDestroyArgs(VoxelKey globalKey)
        {
            this.GlobalKey = globalKey;
        }

        public VoxelKey GlobalKey { get; private set; }
    }
}
