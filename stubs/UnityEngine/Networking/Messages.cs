// Stand-ins for UNet's message types: MessageBase (Serialize/Deserialize, no-ops by default),
// NetworkMessage (what a handler receives), the handler delegate, the built-in message ids, and
// ConnectionConfig/HostTopology (kept for the calls; TCP needs no channels).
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

		public void ReadMessage<TMsg>(TMsg msg) where TMsg : MessageBase
		{
			msg.Deserialize(reader);
		}

		public static string Dump(byte[] payload, int sz) { return System.BitConverter.ToString(payload, 0, sz); }
	}

	/// Built-in message ids (UNet's values); game messages use their own ids above Highest.
	public class MsgType
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Owner = 4;
		public const short Command = 5;
		public const short LocalPlayerTransform = 6;
		public const short SyncEvent = 7;
		public const short UpdateVars = 8;
		public const short SyncList = 9;
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;
		public const short Ready = 35;
		public const short NotReady = 36;
		public const short AddPlayer = 37;
		public const short RemovePlayer = 38;
		public const short Scene = 39;
		public const short Highest = 47;
	}

	public enum QosType
	{
		Unreliable = 0,
		UnreliableFragmented = 1,
		UnreliableSequenced = 2,
		Reliable = 3,
		ReliableFragmented = 4,
		ReliableSequenced = 5,
		StateUpdate = 6,
		ReliableStateUpdate = 7,
		AllCostDelivery = 8
	}

	public static class Channels
	{
		public const int DefaultReliable = 0;
		public const int DefaultUnreliable = 1;
	}

	public class ConnectionConfig
	{
		readonly List<QosType> channels_ = new List<QosType>();

		public ushort PacketSize { get; set; } = 1440;
		public uint DisconnectTimeout { get; set; } = 2000;
		public uint ConnectTimeout { get; set; } = 2000;
		public uint PingTimeout { get; set; } = 500;
		public List<QosType> Channels { get { return channels_; } }
		public int ChannelCount { get { return channels_.Count; } }

		public byte AddChannel(QosType value)
		{
			channels_.Add(value);
			return (byte)(channels_.Count - 1);
		}
	}

	public class HostTopology
	{
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
			DefaultConfig = defaultConfig;
			MaxDefaultConnections = maxDefaultConnections;
		}

		public ConnectionConfig DefaultConfig { get; private set; }
		public int MaxDefaultConnections { get; private set; }
	}
}

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong
	{
		Invalid = ulong.MaxValue
	}
}
