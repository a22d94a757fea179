// Stand-in for UNet's NetworkConnection: one TCP connection on loopback. Frames are
// [int32 length][int16 msgType][payload]; a reader thread posts each received frame to the main
// thread (Engine.Post), where the owner's handlers run during Engine.Frame.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		TcpClient tcp_;
		NetworkStream stream_;
		readonly object sendLock_ = new object();
		volatile bool connected_;
		volatile bool closedLocally_;
		Action<NetworkConnection, short, byte[]> onMessage_;
		Action<NetworkConnection> onDisconnect_;

		public int hostId;
		public int connectionId;
		public string address;
		public bool isReady;
		public float lastMessageTime;

		internal NetworkConnection(int connectionId, string address)
		{
			this.connectionId = connectionId;
			this.address = address;
		}

		public bool isConnected { get { return connected_; } }

		internal bool closedLocally { get { return closedLocally_; } }

		internal void Attach(TcpClient tcp, Action<NetworkConnection, short, byte[]> onMessage, Action<NetworkConnection> onDisconnect)
		{
			tcp_ = tcp;
			tcp_.NoDelay = true;
			stream_ = tcp.GetStream();
			onMessage_ = onMessage;
			onDisconnect_ = onDisconnect;
			connected_ = true;
			Thread reader = new Thread(ReadLoop) { IsBackground = true, Name = "UNet connection " + connectionId };
			reader.Start();
		}

		public virtual bool Send(short msgType, MessageBase msg) { return SendByChannel(msgType, msg, Channels.DefaultReliable); }

		/// <summary>
		/// channelId is ignored in this stub: every message goes in order over the one TCP stream.
		/// UNet instead sends it on the channel with that id and that channel's quality of service.
		/// </summary>
		public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			NetworkWriter w = new NetworkWriter();
			if (msg != null)
			{
				msg.Serialize(w);
			}
			byte[] payload = w.ToArray();
			byte[] frame = new byte[6 + payload.Length];
			BitConverter.GetBytes(2 + payload.Length).CopyTo(frame, 0);
			BitConverter.GetBytes(msgType).CopyTo(frame, 4);
			payload.CopyTo(frame, 6);
			if (!connected_)
			{
				return false;
			}
			try
			{
				lock (sendLock_)
				{
					stream_.Write(frame, 0, frame.Length);
				}
				return true;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
			{
				return false;
			}
		}

		/// Closes the connection from this end; this end's Disconnect handler is not called.
		public void Disconnect()
		{
			closedLocally_ = true;
			connected_ = false;
			try
			{
				if (tcp_ != null)
				{
					tcp_.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		static bool ReadFully(NetworkStream s, byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = s.Read(buffer, read, count - read);
				if (n <= 0)
				{
					return false;
				}
				read += n;
			}
			return true;
		}

		void ReadLoop()
		{
			byte[] header = new byte[4];
			try
			{
				while (connected_)
				{
					if (!ReadFully(stream_, header, 4))
					{
						break;
					}
					int length = BitConverter.ToInt32(header, 0);
					if (length < 2)
					{
						break;
					}
					byte[] body = new byte[length];
					if (!ReadFully(stream_, body, length))
					{
						break;
					}
					short msgType = BitConverter.ToInt16(body, 0);
					byte[] payload = new byte[length - 2];
					Buffer.BlockCopy(body, 2, payload, 0, payload.Length);
					Engine.Post(() =>
					{
						if (!closedLocally_)
						{
							onMessage_(this, msgType, payload);
						}
					});
				}
			}
			catch (Exception)
			{
			}
			connected_ = false;
			if (!closedLocally_)
			{
				try
				{
					tcp_.Close();
				}
				catch (Exception)
				{
				}
				Engine.Post(() => onDisconnect_(this));
			}
		}

		/// Runs the handler registered for the message type (on the main thread).
		internal static void Dispatch(System.Collections.Generic.Dictionary<short, NetworkMessageDelegate> handlers, NetworkConnection conn, short msgType, byte[] payload)
		{
			conn.lastMessageTime = Time.time;
			NetworkMessageDelegate handler;
			if (!handlers.TryGetValue(msgType, out handler) || handler == null)
			{
				if (msgType != MsgType.Connect && msgType != MsgType.Disconnect && msgType != MsgType.Error)
				{
					Debug.LogError("Unknown message ID " + msgType + " connId:" + conn.connectionId);
				}
				return;
			}
			// Whatever channel a message was sent on, this stub reports it as
			// Channels.DefaultReliable, because it ignores the channel when sending. UNet reports
			// the channel the message actually arrived on.
			NetworkMessage msg = new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(payload ?? new byte[0]), channelId = Channels.DefaultReliable };
			try
			{
				handler(msg);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public override string ToString()
		{
			return "hostId: " + hostId + " connectionId: " + connectionId + " isReady: " + isReady + " address: " + address;
		}
	}
}
