/*
 * Serves as the client's request for initial data, with only the player id, session id and hand
 * item filled in. It is also the server's reply, carrying spawn point, inventory slots, loot and
 * start time. ActorsCountMessage reuses it as one entry per actor.
 */
namespace TelnoFen.MagicCraft.Network
{
    using TelnoFen.MagicCraft.Data;
    using TelnoFen.MagicCraft.Models;
    using UnityEngine;
    using UnityEngine.Networking;

    public class InitialMessage : MessageBase
    {
        public Vector3 spawnPosition;
        /// <summary>
        /// Stored as Euler angles, unlike the quaternion in ActorStatusMessage.
        /// </summary>
        public Vector3 spawnRotation;
        public PlayerInfo player;
        public PlayerLooksMessage playerLooksMessage;
        public SlotModel[] slots;
        public PlayerLootItem[] loot;
        public int startTime;

        /// <summary>
        /// The field order here must match Deserialize exactly.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(spawnPosition);
            writer.Write(spawnRotation);
            Unity.GeneratedNetworkCode._WritePlayerInfo_None(writer, player);
            Unity.GeneratedNetworkCode._WritePlayerLooksMessage_None(writer, playerLooksMessage);
            Unity.GeneratedNetworkCode._WriteArraySlotModel_None(writer, slots);
            Unity.GeneratedNetworkCode._WriteArrayPlayerLootItem_None(writer, loot);
            // startTime goes out as a packed uint; a negative value survives the casts but takes
            // the longest encoding.
            writer.WritePackedUInt32((uint)startTime);
        }

        public override void Deserialize(NetworkReader reader)
        {
            spawnPosition = reader.ReadVector3();
            spawnRotation = reader.ReadVector3();
            player = Unity.GeneratedNetworkCode._ReadPlayerInfo_None(reader);
            playerLooksMessage = Unity.GeneratedNetworkCode._ReadPlayerLooksMessage_None(reader);
            slots = Unity.GeneratedNetworkCode._ReadArraySlotModel_None(reader);
            loot = Unity.GeneratedNetworkCode._ReadArrayPlayerLootItem_None(reader);
            startTime = (int)reader.ReadPackedUInt32();
        }
    }
}
