/*
 * Captures one frame of mouse and movement axes from Unity's Input into a network message, then
 * writes them as a Vector2 followed by a Vector3 and reads them back in the same order.
 */
using UnityEngine.Networking;
using UnityEngine;

public class ActorActionMessage : MessageBase
{
    public bool IsNull { get; private set; }
    public Vector2 direction;
    public Vector3 movement;

    public void Read()
    {
        direction = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        movement = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Jump"), Input.GetAxis("Vertical"));
        // IsNull is set only by Read, so after Deserialize it keeps its default false.
        IsNull = Mathf.Abs(direction.x) < float.Epsilon && Mathf.Abs(direction.y) < float.Epsilon && Mathf.Abs(movement.x) < float.Epsilon && Mathf.Abs(movement.y) < float.Epsilon && Mathf.Abs(movement.z) < float.Epsilon;
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(direction);
        writer.Write(movement);
    }

    public override void Deserialize(NetworkReader reader)
    {
        direction = reader.ReadVector2();
        movement = reader.ReadVector3();
    }
}
