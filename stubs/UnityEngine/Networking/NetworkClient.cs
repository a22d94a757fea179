// Stand-in for UNet's NetworkClient: connects over TCP (loopback), sends messages, and runs the
// handlers registered per message id on the main thread. Connect and Disconnect arrive as the
// MsgType.Connect/Disconnect messages, during a later Engine.Frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		static readonly List<NetworkClient> allClients_ = new List<NetworkClient>();

		readonly Dictionary<short, NetworkMessageDelegate> handlers_ = new Dictionary<short, NetworkMessageDelegate>();
		NetworkConnection connection_;

		public NetworkClient()
		{
			allClients_.Add(this);
		}

		public NetworkConnection connection { get { return connection_; } }
		public string serverIp { get; private set; } = "";
		public int serverPort { get; private set; }
		public bool isConnected { get { return connection_ != null && connection_.isConnected; } }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers_[msgType] = handler; }

		public void UnregisterHandler(short msgType) { handlers_.Remove(msgType); }

		internal static IPAddress Resolve(string address)
		{
			IPAddress ip;
			if (string.IsNullOrEmpty(address) || address == "localhost")
			{
				return IPAddress.Loopback;
			}
			if (IPAddress.TryParse(address, out ip))
			{
				return ip;
			}
			foreach (IPAddress a in Dns.GetHostAddresses(address))
			{
				if (a.AddressFamily == AddressFamily.InterNetwork)
				{
					return a;
				}
			}
			return IPAddress.Loopback;
		}

		public void Connect(string serverIp, int serverPort)
		{
			this.serverIp = serverIp;
			this.serverPort = serverPort;
			NetworkConnection conn = new NetworkConnection(1, serverIp);
			connection_ = conn;
			Task.Run(async () =>
			{
				// Opens a plain IPv4 TCP socket, whereas UNet's NetworkClient connects through its
				// UDP-based NetworkTransport, so this client cannot reach a real UNet server.
				TcpClient tcp = new TcpClient(AddressFamily.InterNetwork);
				try
				{
					await tcp.ConnectAsync(Resolve(serverIp), serverPort).ConfigureAwait(false);
				}
				catch (Exception e)
				{
					tcp.Dispose();
					Engine.Post(() =>
					{
						if (allClients_.Contains(this) && connection_ == conn)
						{
							Debug.LogWarning("NetworkClient could not connect to " + serverIp + ":" + serverPort + ": " + e.Message);
							NetworkConnection.Dispatch(handlers_, conn, MsgType.Disconnect, null);
						}
					});
					return;
				}
				Engine.Post(() =>
				{
					if (!allClients_.Contains(this) || connection_ != conn || conn.closedLocally)
					{
						tcp.Dispose();
						return;
					}
					conn.Attach(tcp, (c, type, payload) => NetworkConnection.Dispatch(handlers_, c, type, payload), c => NetworkConnection.Dispatch(handlers_, c, MsgType.Disconnect, null));
					NetworkConnection.Dispatch(handlers_, conn, MsgType.Connect, null);
				});
			});
		}

		public bool Send(short msgType, MessageBase msg)
		{
			if (!isConnected)
			{
				Debug.LogError("NetworkClient Send when not connected to a server");
				return false;
			}
			return connection_.Send(msgType, msg);
		}

		public void Disconnect()
		{
			if (connection_ != null)
			{
				connection_.Disconnect();
			}
		}

		public void Shutdown()
		{
			Disconnect();
			allClients_.Remove(this);
		}

		public static void ShutdownAll()
		{
			foreach (NetworkClient c in allClients_.ToArray())
			{
				c.Shutdown();
			}
		}
	}
}
