/*
 * Wraps a single error string as a network message, written and read with the writer's string
 * methods.
 */
using UnityEngine.Networking;

public class ErrorMessage : MessageBase
{
    public string errorText;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(errorText);
    }

    public override void Deserialize(NetworkReader reader)
    {
        errorText = reader.ReadString();
    }
}
