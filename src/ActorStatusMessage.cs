/*
 * Carries one actor's id, position, rotation and digging flag; Serialize and Deserialize must keep
 * the same field order, since the stream has no field tags.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ActorStatusMessage : MessageBase
{
    public int userId;
    public Vector3 position;
    public Quaternion rotation;
    public bool isDigging;

    public override void Serialize(NetworkWriter writer)
    {
        // A negative id such as -1 goes out as 4294967295, and the int cast on read restores -1.
        writer.WritePackedUInt32((uint)userId);
        writer.Write(position);
        writer.Write(rotation);
        writer.Write(isDigging);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userId = (int)reader.ReadPackedUInt32();
        position = reader.ReadVector3();
        rotation = reader.ReadQuaternion();
        isDigging = reader.ReadBoolean();
    }
}
