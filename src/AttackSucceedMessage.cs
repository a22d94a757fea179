/*
 * Carries a user id and a float damage value, written and read in that order; the id takes the
 * same packed uint round trip as in ActorStatusMessage.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AttackSucceedMessage : MessageBase
{
    public int userId;
    public float damage;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)userId);
        writer.Write(damage);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userId = (int)reader.ReadPackedUInt32();
        damage = reader.ReadSingle();
    }
}
