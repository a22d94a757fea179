/*
 * Describes one island and decides whether a voxel may be changed on it. An island is built from a
 * private island entry, a common island entry or a bare map file path. The entry-based
 * constructors resolve the map path and then call LoadRegions, which fills AllowedRegion and
 * ForbiddenRegions. IsAllowChange then tests a global voxel key against those regions. Each
 * constructor sets at most one of the two entries, so IsPrivateIsland and IsPVPIsland are never
 * both true, and the flag-based properties fall back to fixed defaults when there is no common
 * entry.
 */
using System;
using System.Collections.Generic;
using TelnoFen.VoxelEngine;
using TelnoFen.VoxelGenerator;
using UnityEngine;

namespace TelnoFen.MagicCraft.Content
{
    public class Island
	{
		public IslandsEntries islandsEntry { get; private set; }
		public CommonIslandsEntries commonIslandsEntry { get; private set; }

        /// <summary>
        /// Left null for islands created from a map file, because that constructor never calls
        /// LoadRegions; IsAllowChange then allows every key.
        /// </summary>
        public Region AllowedRegion;
        /// <summary>
        /// Areas where changes are refused even inside AllowedRegion; filled only from the common
        /// island's rows in ContentMap.CommonIslandInvariableAreas and empty for private islands.
        /// </summary>
        public List<Region> ForbiddenRegions;

		public Island(IslandsEntries entry)
		{
			// The check throws before the entry is touched, so a null entry never produces a
			// half-built island.
			if (entry == null) ThrowException();
			MapFileURL = entry.GetFullClientMapPath();
			this.islandsEntry = entry;
			IsOfficial = true;
			// LoadRegions reads islandsEntry or commonIslandsEntry, so it has to run after the
			// entry field is assigned.
			LoadRegions();
		}

		public Island(CommonIslandsEntries entry)
        {
            if (entry == null) ThrowException();
            MapFileURL = entry.GetFullMapPath();
            this.commonIslandsEntry = entry;
            IsOfficial = true;
			LoadRegions();
        }

        /// <summary>
        /// A map-file island has neither entry, so IsOfficial is false, the regions stay unset and
        /// the flag properties give their defaults: dig and build allowed, no instant
        /// teleportation.
        /// </summary>
        public Island(string mapFile)
        {
            if (string.IsNullOrEmpty(mapFile)) ThrowException();
            
            MapFileURL = mapFile;
            IsOfficial = false;
        }

        public bool IsOfficial { get; private set; }
		public string MapFileURL { get; private set; }

		public bool IsPrivateIsland
		{
			get
			{
				return islandsEntry != null;
			}
		}
		public bool IsPVPIsland
		{
			get
			{
				return commonIslandsEntry != null;
			}
		}

        /// <summary>
        /// A private island gets a column between its changeable-area corners with y from 0 to 256,
        /// and any other island gets the cube from 0 to 256 on every axis; only a common island
        /// then collects forbidden areas.
        /// </summary>
        private void LoadRegions()
        {
            int islandId = 0;
			AllowedRegion = new Region(default(VoxelKey), default(VoxelKey));
			if (islandsEntry != null)
            {
                islandId = islandsEntry.intKey;

                AllowedRegion.min.Set(islandsEntry.changeable_area_x1, 0, islandsEntry.changeable_area_z1);
                AllowedRegion.max.Set(islandsEntry.changeable_area_x2, 256, islandsEntry.changeable_area_z2);
            }
            else
            {
                AllowedRegion.min.Set(0, 0, 0);
                AllowedRegion.max.Set(256, 256, 256);
            }

            ForbiddenRegions = new List<Region>();
            if (commonIslandsEntry != null)
            {
                islandId = commonIslandsEntry.intKey;

                // Scans every invariable-area row and keeps those whose island_id equals this
                // island's intKey; a common island with no matching rows ends up with an empty
                // list.
                foreach (KeyValuePair<int, CommonIslandInvariableAreasEntries> entryPair in ContentMap.CommonIslandInvariableAreas)
                {
					if (entryPair.Value.island_id == islandId)
                    {
						Region region = new Region(default(VoxelKey), default(VoxelKey));
                        region.min.Set(entryPair.Value.x1, entryPair.Value.y1, entryPair.Value.z1);
                        region.max.Set(entryPair.Value.x2, entryPair.Value.y2, entryPair.Value.z2);
                        ForbiddenRegions.Add(region);
                    }
                }
            }
        }

        /// <summary>
        /// Worked case: on a common island the allowed cube runs from 0 to 256, so a key inside it
        /// is refused only if it also lies in one of the forbidden regions, and a key outside the
        /// allowed region is always refused. Region.Test decides how the borders count.
        /// </summary>
        public bool IsAllowChange(VoxelKey GlobalKey)
        {
            if (AllowedRegion == null)
                return true;

            if (AllowedRegion.Test(GlobalKey))
            {
                if (ForbiddenRegions.Count != 0)
                {
                    foreach (Region region in ForbiddenRegions)
                    {
                        if (region.Test(GlobalKey))
                            return false;
                    }
                }

                return true;
            }

            return false;
        }

        public string CommonIslandDescription
        {
            get
            {
                return commonIslandsEntry != null ? commonIslandsEntry.description : string.Empty;
            }
        }
        
        public int CommonIslandLifeTime
        {
            get
            {
                return commonIslandsEntry != null ? commonIslandsEntry.ttl : 0;
            }
        }

        /// <summary>
        /// The flags are cast to byte before testing, so only the low eight bits matter: bit 0
        /// gates digging, bit 1 building and bit 2 instant teleportation. Islands without a common
        /// entry use the values returned after each check.
        /// </summary>
        public bool CanDig
        {
            get
            {
                if (commonIslandsEntry != null)
                {
                    return VoxelMath.GetBit((byte)commonIslandsEntry.flags, 0);
                }
                return true;
            }
        }
        
        public bool CanBuild
        {
            get
            {
                if (commonIslandsEntry != null)
                {
                    return VoxelMath.GetBit((byte)commonIslandsEntry.flags, 1);
                }
                return true;
            }
        }
        public bool IsInstantTeleportation
        {
            get
            {
                if (commonIslandsEntry != null)
                {
                    return VoxelMath.GetBit((byte)commonIslandsEntry.flags, 2);
                }
                return false;
            }
        }

        /// <summary>
        /// Shared by all three constructors, so a null entry and an empty map path raise the same
        /// message.
        /// </summary>
        private void ThrowException()
        {
            throw new Exception("Island need not null instance of IslandsEntries, CommonIslandsEntries or Not Empty string!");
        }
    }
}
