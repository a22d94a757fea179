/*
 * Carries one user id as a packed unsigned integer. A negative id is cast to uint on write and
 * cast back on read, so it round-trips.
 */
using System.Net.Sockets;
using UnityEngine.Networking;

public class PlayerAttackMessage : MessageBase
{
	public int userId;

	public PlayerAttackMessage() { }

	public override void Serialize(NetworkWriter writer)
	{
		writer.WritePackedUInt32((uint)userId);
	}

	public override void Deserialize(NetworkReader reader)
	{
		userId = (int)reader.ReadPackedUInt32();
	}
}
