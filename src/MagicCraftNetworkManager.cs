/*
 * Extends UNET's NetworkManager so that client connect and disconnect callbacks are raised again
 * as plain C# events carrying the connection, which the event args hold read-only. Neither
 * override calls the base method, so only the subscribers react.
 */
using UnityEngine.Networking;

public class NetworkManagerEventArgs : System.EventArgs
{
    public NetworkManagerEventArgs(NetworkConnection connection)
    {
        ClientConnection = connection;
    }

    public NetworkConnection ClientConnection { get; private set; }
}

public class MagicCraftNetworkManager : UnityEngine.Networking.NetworkManager
{
    public event System.EventHandler<NetworkManagerEventArgs> ClientConnected;
    public event System.EventHandler<NetworkManagerEventArgs> ClientDisconnected;

    public override void OnClientDisconnect(NetworkConnection connection)
    {
        if (ClientDisconnected != null)
        {
            ClientDisconnected(this, new NetworkManagerEventArgs(connection));
        }
    }
    public override void OnClientConnect(NetworkConnection connection)
    {
        if (ClientConnected != null)
        {
            ClientConnected(this, new NetworkManagerEventArgs(connection));
        }
    }
}
