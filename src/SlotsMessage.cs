/*
 * Carries two slot names and a count. The strings go before the packed count and are read back in
 * the same order, so the two methods must stay in step.
 */
using System.Net.Sockets;
using UnityEngine.Networking;

public class SlotsMessage : MessageBase {

	public string slotA;
	public string slotB;
	public int count;

	public SlotsMessage() { }

	public override void Serialize (NetworkWriter writer) {
		writer.Write(slotA);
		writer.Write(slotB);
		writer.WritePackedUInt32((uint)count);
	} 

	public override void Deserialize (NetworkReader reader) {
		slotA = reader.ReadString();
		slotB = reader.ReadString();
		count = (int)reader.ReadPackedUInt32();
	}
}
