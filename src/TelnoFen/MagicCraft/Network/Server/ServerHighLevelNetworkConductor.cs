/*
 * Starts and stops a server through the inherited network manager. While the server runs, messages
 * with id 10001 are read as TestMessage and their text is logged.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace TelnoFen.MagicCraft.Network.Server {
    public class ServerHighLevelNetworkConductor : HighLevelNetworkConductor {
        private const short TestMessageId = 10001;

        public ServerHighLevelNetworkConductor() : base() { }

        public void CreateServer() {
            CurrentNetworkManager.StartServer();

            NetworkServer.RegisterHandler(TestMessageId, HandleTestMessage);
        }

        public void StopServer() {
            CurrentNetworkManager.StopServer();

            // Removing the handler on stop means a later CreateServer registers it fresh.
            NetworkServer.UnregisterHandler(TestMessageId);
        }

        void HandleTestMessage(NetworkMessage netMsg) {
            // ReadMessage creates a TestMessage and runs its Deserialize on the incoming payload.
            TestMessage info = netMsg.ReadMessage<TestMessage>();

            Log.Info("Test Message " + info.message);
        }
    }
}
