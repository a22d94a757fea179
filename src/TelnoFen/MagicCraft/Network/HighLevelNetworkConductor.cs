/*
 * Creates the game's network manager from a Resources prefab when the conductor starts, points it
 * at the configured address and port, and destroys that instance on disposal.
 */
namespace TelnoFen.MagicCraft.Network
{
    using UnityEngine;

    public class HighLevelNetworkConductor : NetworkConductor
    {
        public MagicCraftNetworkManager CurrentNetworkManager { get; private set; }

        public override void Init()
        {
            base.Init();

            GameObject nmPrefab = Resources.Load<GameObject>("NetworkManager");
            GameObject go = Object.Instantiate<GameObject>(nmPrefab);
            // The prefab must carry a MagicCraftNetworkManager component, because the next lines
            // use the result without a null check.
            CurrentNetworkManager = go.GetComponent<MagicCraftNetworkManager>();

            // GetInt returns 0 when the key is absent, so the remote DataStorage.unetUrl is the
            // default, and any non-zero value selects localhost.
            int editorLocalhost = PlayerPrefs.GetInt("EditorLocalhostMode");
            CurrentNetworkManager.networkAddress = (editorLocalhost == 0) ? DataStorage.unetUrl : "localhost";
            CurrentNetworkManager.networkPort = DataStorage.unetPort;
            Log.Info("new NetworkManager {0}:{1}", CurrentNetworkManager.networkAddress, CurrentNetworkManager.networkPort);
        }

        public override void Dispose()
        {
            if (CurrentNetworkManager != null)
            {
                // Destroys the GameObject created from the prefab, with the manager on it.
                Object.Destroy(CurrentNetworkManager.gameObject);
            }
            base.Dispose();
        }
    }
}
