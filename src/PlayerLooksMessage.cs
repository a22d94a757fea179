/*
 * Carries a user id and a hand value, written and read in that order as packed unsigned integers;
 * the hand value is cast back to ushort on read.
 */
using System.Net.Sockets;
using UnityEngine.Networking;

public class PlayerLooksMessage : MessageBase
{
	public int userId;
	public ushort hand;

	public PlayerLooksMessage() { }

	public override void Serialize(NetworkWriter writer)
	{
		writer.WritePackedUInt32((uint)userId);
		writer.WritePackedUInt32(hand);
	}

	public override void Deserialize(NetworkReader reader)
	{
		userId = (int)reader.ReadPackedUInt32();
		hand = (ushort)reader.ReadPackedUInt32();
	}
}
