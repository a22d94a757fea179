/*
 * Carries a single user id as a packed unsigned integer, read back in the same order it was
 * written.
 */
using System.Net.Sockets;
using UnityEngine.Networking;

public class PlayerTargetMessage : MessageBase
{
	public int userId;

	public PlayerTargetMessage() { }

	public override void Serialize(NetworkWriter writer)
	{
		writer.WritePackedUInt32((uint)userId);
	}

	public override void Deserialize(NetworkReader reader)
	{
		userId = (int)reader.ReadPackedUInt32();
	}
}
