/*
 * Carries the location and building details of a voxel that was clicked, placed or removed as a
 * building, so handlers can identify the building without reading the voxel again.
 */
using System;

namespace TelnoFen.VoxelEngine
{
    public class InteractiveVoxelArgs : EventArgs
    {
        public InteractiveVoxelArgs(string buildingRef, int buildingType, int x, int y, int z)
        {
            this.BuildingRef = buildingRef;
            this.BuildingType = buildingType;
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// Copies the global key's x, y and z into X, Y and Z; the key itself is not stored.
        /// </summary>
        public InteractiveVoxelArgs(string buildingRef, int buildingType, VoxelKey GlobalKey)
        {
            this.BuildingRef = buildingRef;
            this.BuildingType = buildingType;
            this.X = GlobalKey.x;
            this.Y = GlobalKey.y;
            this.Z = GlobalKey.z;
        }

        public string BuildingRef { get; private set; }

        public int BuildingType { get; private set; }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Z { get; private set; }
    }
}
