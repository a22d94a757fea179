/*
 * Event argument types that carry server data to handlers. They cover actor lists, per-actor look
 * and status updates, single voxel changes, loot spawns, raw AMF objects, and the full player sync
 * of slots, loot, spawn pose and start time. They hold data only. The player sync args receive all
 * five values at once through the constructor.
 */
using System;
using UnityEngine;
using Interlace.Amf;
using TelnoFen.MagicCraft.Models;
using TelnoFen.MagicCraft.Data;
using TelnoFen.VoxelEngine;

namespace TelnoFen.MagicCraft.Network.Server
{
    public class ActorData
    {
        public int userId;
        public string persId;
        public string nickname;
        public int skinId;
        public Vector3 spawnPosition;
        public ushort handArtikul;
    }

    public class ActorsCountEventArgs : EventArgs
    {
        public ActorData[] actors;
    }

    public class ActorLookEventArgs : EventArgs
    {
        public int userId;
        public ushort handArtikul;
        public ActorLookEventArgs(int userId, ushort handArtikul)
        {
            this.userId = userId;
            this.handArtikul = handArtikul;
        }
    }

    public class ActorStatusEventArgs : EventArgs
    {
        public int userId;
        public Vector3 position;
        public Vector3 rotation;
        public bool isDigging;
    }

    public class VoxelStatusEventArgs : EventArgs
    {
        /// <summary>
        /// The voxel is addressed as a chunk index plus an index inside that chunk. This is the
        /// same pair that VoxelMath.GlobalKeyToIndex3D produces.
        /// </summary>
        public int chunkIndex3D;
        public int voxelIndex3D;
        public ushort value;
        public byte rot;
    }

    public class SpawnLootEventArgs : EventArgs
    {
        public ushort artikulId;
        public Vector3 position;
    }

    public class AmfObjectEventArgs : EventArgs
    {
        public AmfObject amfObject;
    }

    public class PlayerDataSyncEventArgs : EventArgs
    {
        public SlotModel[] slots;
        public PlayerLootItem[] loot;
        public Vector3 spawnPosition;
        public Vector3 spawnRotation;
        /// <summary>
        /// ClientServerManager adds the island's CommonIslandLifeTime to this value to set the end
        /// time.
        /// </summary>
        public int startTime;

        public PlayerDataSyncEventArgs(
            SlotModel[] slots,
            PlayerLootItem[] loot,
            Vector3 spawnPosition,
            Vector3 spawnRotation,
            int startTime
            )
        {
            this.slots = slots;
            this.loot = loot;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.startTime = startTime;
        }
    }
}
