/*
 * Carries one loot record. The fields are written and read in one fixed order, with integers as
 * packed unsigned values, so Serialize and Deserialize must change together.
 */
using System.Net.Sockets;
using UnityEngine.Networking;
using UnityEngine;
using TelnoFen.MagicCraft.Network;
public class LootMessage : MessageBase {

	public ushort artikul;
	public Vector3 position;
	public int lootId;
	public int count;
	public string slotName;

	public LootMessage() { }

	public override void Serialize (NetworkWriter writer) {
		// The ushort widens to a packed uint here and is cast back to ushort on read.
		writer.WritePackedUInt32(artikul);
		writer.Write(position);
		writer.WritePackedUInt32((uint)lootId);
		writer.WritePackedUInt32((uint)count);
		writer.Write(slotName);
	} 

	public override void Deserialize (NetworkReader reader) {
		artikul = (ushort)reader.ReadPackedUInt32();
		position = reader.ReadVector3();
		lootId = (int)reader.ReadPackedUInt32();
		count = (int)reader.ReadPackedUInt32();
		slotName = reader.ReadString();
	}
}
