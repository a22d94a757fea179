/*
 * A message with no fields of its own, so it carries nothing beyond its message id.
 */
using System.Net.Sockets;
using UnityEngine.Networking;

namespace TelnoFen.MagicCraft.Network {
    public class NullMessage : MessageBase {
        public NullMessage() { }
    }
}
