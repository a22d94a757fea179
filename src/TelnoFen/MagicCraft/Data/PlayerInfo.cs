/*
 * Carries a player's identity and look as a UNET message, writing and reading its fields by hand
 * in one fixed order.
 */
using UnityEngine;

using UnityEngine.Networking;

namespace TelnoFen.MagicCraft.Data
{
    public class PlayerInfo : MessageBase
    {
        public Color color;
        public int userId;
        public string persId;
        public string sid;
        public string name;
        public int skinId;
        /// <summary>
        /// Every player built here gets red as its color, whatever the other inputs are.
        /// </summary>
        internal static PlayerInfo CreatePlayer(int userId, string persId, string sid, string name, int skinId)
        {
            return new PlayerInfo()
            {
                userId = userId,
                persId = persId,
                sid = sid,
                name = name,
                skinId = skinId,
                color = Color.red
            };
        }
        /// <summary>
        /// The field order here must match Deserialize exactly, because the reader takes values
        /// back by position. Integers go out as packed unsigned values, so a negative id is written
        /// as its unsigned bit pattern and cast back to int when read.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(color);
            writer.WritePackedUInt32((uint)userId);
            writer.Write(persId);
            writer.Write(sid);
            writer.Write(name);
            writer.WritePackedUInt32((uint)skinId);
        }

        public override void Deserialize(NetworkReader reader)
        {
            color = reader.ReadColor();
            userId = (int)reader.ReadPackedUInt32();
            persId = reader.ReadString();
            sid = reader.ReadString();
            name = reader.ReadString();
            skinId = (int)reader.ReadPackedUInt32();
        }
    }
}
