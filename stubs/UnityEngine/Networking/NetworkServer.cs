// Stand-in for UNet's NetworkServer: listens on 127.0.0.1 over TCP, keeps the connections, runs the
// handlers registered per message id on the main thread (during Engine.Frame; a plain process that
// runs frames can host it), and sends to one or all clients. A client's connect and disconnect
// arrive as MsgType.Connect/Disconnect messages.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public sealed class NetworkServer
	{
		static TcpListener listener_;
		static readonly Dictionary<short, NetworkMessageDelegate> handlers_ = new Dictionary<short, NetworkMessageDelegate>();
		static readonly List<NetworkConnection> connections_ = new List<NetworkConnection>();
		static int nextConnectionId_ = 1;

		public static bool active { get { return listener_ != null; } }
		public static int listenPort { get; private set; }

		public static bool Listen(int serverPort) { return Listen("127.0.0.1", serverPort); }

		public static bool Listen(string ipAddress, int serverPort)
		{
			if (listener_ != null)
			{
				Debug.LogError("NetworkServer is already listening on port " + listenPort);
				return false;
			}
			TcpListener listener = new TcpListener(NetworkClient.Resolve(ipAddress), serverPort);
			try
			{
				listener.Start();
			}
			catch (SocketException e)
			{
				Debug.LogError("NetworkServer could not listen on " + ipAddress + ":" + serverPort + ": " + e.Message);
				return false;
			}
			listener_ = listener;
			listenPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			Thread accept = new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "UNet server accept" };
			accept.Start();
			return true;
		}

		static void AcceptLoop(TcpListener listener)
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Engine.Post(() =>
				{
					if (listener_ != listener)
					{
						tcp.Dispose();
						return;
					}
					string address = ((IPEndPoint)tcp.Client.RemoteEndPoint).Address.ToString();
					NetworkConnection conn = new NetworkConnection(nextConnectionId_++, address);
					connections_.Add(conn);
					conn.Attach(tcp, (c, type, payload) => NetworkConnection.Dispatch(handlers_, c, type, payload), OnDisconnected);
					NetworkConnection.Dispatch(handlers_, conn, MsgType.Connect, null);
				});
			}
		}

		static void OnDisconnected(NetworkConnection conn)
		{
			connections_.Remove(conn);
			NetworkConnection.Dispatch(handlers_, conn, MsgType.Disconnect, null);
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers_[msgType] = handler; }

		public static void UnregisterHandler(short msgType) { handlers_.Remove(msgType); }

		public static void DisconnectAll()
		{
			foreach (NetworkConnection c in connections_.ToArray())
			{
				c.Disconnect();
			}
			connections_.Clear();
		}

		/// Stops listening and closes every connection; the handlers stay registered.
		public static void Shutdown()
		{
			if (listener_ != null)
			{
				listener_.Stop();
				listener_ = null;
			}
			DisconnectAll();
		}

		/// Shutdown, and forget the handlers too.
		public static void Reset()
		{
			Shutdown();
			handlers_.Clear();
			nextConnectionId_ = 1;
		}
	}
}
