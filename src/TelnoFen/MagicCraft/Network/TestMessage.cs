/*
 * Carries one text string as its only field; the server conductor's test handler reads it and logs
 * the text.
 */
using System.Net.Sockets;
using UnityEngine.Networking;

namespace TelnoFen.MagicCraft.Network {
    public class TestMessage : MessageBase {

        public string message;

        public TestMessage() { }

        public override void Serialize(NetworkWriter writer) {
            writer.Write(message);
        }

        public override void Deserialize(NetworkReader reader) {
            message = reader.ReadString();
        }
    }
}
