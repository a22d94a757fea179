/*
 * Describes a change to one voxel: chunk and voxel indexes, a value, a slot name and a rotation.
 * They are sent in a fixed order that Deserialize mirrors.
 */
using System.Net.Sockets;
using UnityEngine.Networking;

public class VoxelStateChangeMessage : MessageBase {

	public int chunkIndex3D;
	public int voxelIndex3D;
	public ushort value = 0;
	public string slotName;
	public byte rotation;

	public VoxelStateChangeMessage() { }

	public override void Serialize(NetworkWriter writer) {
		writer.WritePackedUInt32((uint)chunkIndex3D);
		writer.WritePackedUInt32((uint)voxelIndex3D);
		writer.WritePackedUInt32(value);
		writer.Write(slotName);
		// The byte widens to a packed uint on write and is cast back to byte on read.
		writer.WritePackedUInt32(rotation);
	}

	public override void Deserialize(NetworkReader reader) {
		chunkIndex3D = (int)reader.ReadPackedUInt32();
		voxelIndex3D = (int)reader.ReadPackedUInt32();
		value = (ushort)reader.ReadPackedUInt32();
		slotName = reader.ReadString();
		rotation = (byte)reader.ReadPackedUInt32();
	}
}
