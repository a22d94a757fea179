// Stand-in for UNet's NetworkManager: a component that starts a client (connecting to
// networkAddress:networkPort) and/or a server (listening on networkPort) and turns their connect
// and disconnect messages into the virtual On* callbacks, which subclasses override.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public NetworkClient client;
		public bool isNetworkActive;

		public string networkAddress { get; set; } = "localhost";
		public int networkPort { get; set; } = 7777;
		public string serverBindAddress { get; set; } = "";
		public bool serverBindToIP { get; set; }

		void Awake()
		{
			singleton = this;
		}

		public NetworkClient StartClient()
		{
			client = new NetworkClient();
			NetworkClient c = client;
			c.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
			c.RegisterHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
			c.RegisterHandler(MsgType.Error, m => OnClientError(m.conn, 0));
			OnStartClient(c);
			c.Connect(networkAddress, networkPort);
			isNetworkActive = true;
			return c;
		}

		public bool StartServer()
		{
			NetworkServer.RegisterHandler(MsgType.Connect, m => OnServerConnect(m.conn));
			NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
			bool ok = serverBindToIP && !string.IsNullOrEmpty(serverBindAddress) ? NetworkServer.Listen(serverBindAddress, networkPort) : NetworkServer.Listen(networkPort);
			if (!ok)
			{
				return false;
			}
			OnStartServer();
			isNetworkActive = true;
			return true;
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				client.Shutdown();
				client = null;
			}
			isNetworkActive = NetworkServer.active;
		}

		public void StopServer()
		{
			if (!NetworkServer.active)
			{
				return;
			}
			OnStopServer();
			NetworkServer.Shutdown();
			isNetworkActive = client != null;
		}

		/// Shuts the clients down (a server running in the same process keeps running).
		public static void Shutdown()
		{
			NetworkClient.ShutdownAll();
			singleton = null;
		}

		/// <summary>
		/// Empty here, whereas UNet's version marks the client ready and, with player auto-creation
		/// on, adds a player.
		/// </summary>
		public virtual void OnClientConnect(NetworkConnection conn) { }
		public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
		public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		/// <summary>
		/// Empty here, whereas UNet's version destroys the players owned by the connection.
		/// </summary>
		public virtual void OnServerDisconnect(NetworkConnection conn) { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStartServer() { }
		public virtual void OnStopClient() { }
		public virtual void OnStopServer() { }
	}
}
