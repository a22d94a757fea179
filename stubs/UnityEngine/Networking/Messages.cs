// Stand-ins for UNet's message types: MessageBase (Serialize/Deserialize, no-ops by default),
// NetworkMessage (what a handler receives), the handler delegate, the built-in message ids, and
// ConnectionConfig (kept for the calls; TCP needs no channels).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader) { }
		public virtual void Serialize(NetworkWriter writer) { }
	}

	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;
		public int channelId;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			return reader.ReadMessage<TMsg>();
		}
	}

	/// Built-in message ids (UNet's values); game messages use their own, higher ids.
	public class MsgType
	{
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;
	}

	public static class Channels
	{
		public const int DefaultReliable = 0;
	}

	public class ConnectionConfig
	{
	}
}
