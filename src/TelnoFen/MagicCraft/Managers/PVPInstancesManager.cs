/*
 * Tracks the shared battle-island instances the server lists and moves the player between them and
 * the home, visited and limbo islands. Init subscribes to server events. GetPVPInstances asks for
 * the list, and OnPVPInstancesReceived rebuilds PVPInstances from the reply, or jumps straight
 * into the first entry when an instant request is pending. EnterPVP copies the chosen instance
 * into DataStorage. From a shared island it first sends a quit, and the disconnect handler then
 * loads the limbo state. The server's enter event finally loads the shared-island state.
 */
using System;
using System.Collections.Generic;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Models;
using TelnoFen.MagicCraft.Network.Server;
using Interlace.Amf;

namespace TelnoFen.MagicCraft.Managers
{
    public class PVPInstancesManager : Singleton
    {
        private Server server_;
        /// <summary>
        /// Taken from the game state once data loads; decides whether leaving needs a quit message
        /// first.
        /// </summary>
        private bool isCommonIsland_;
        /// <summary>
        /// Set by GetPVPInstances and cleared when the next list arrives, so it affects only that
        /// one reply.
        /// </summary>
        private bool isInstantTeleportation_;
        /// <summary>
        /// Marks a quit sent to switch to another instance, which makes the disconnect handler load
        /// limbo instead of the home island.
        /// </summary>
        private bool isFromPvPtoPvp_;

        public PVPInstancesManager()
        {
            
        }

        /// <summary>
        /// Null until the first list arrives, and replaced whole by each later list.
        /// </summary>
        public Dictionary<string, PVPInstanceModel> PVPInstances { get; private set; }

        public event EventHandler<EventArgs> PVPInstancesReceived;

        public override void Init()
        {
            SingletonManager.Get(out server_);
            server_.PVPInstancesReceived += OnPVPInstancesReceived;
            server_.PVPInstanceEnter += OnPVPInstancesEnter;
            server_.DisonnectedFromUnet += OnDisconnectedFromUnet;
        }

        public override void OnDataLoaded()
        {
            var gameState = SingletonManager.Get<GameState>();
            isCommonIsland_ = gameState.type == GameStateType.CommonIsland;
        }

        /// <summary>
        /// The flag is stored before the request goes out so that it is already set when the reply
        /// handler runs.
        /// </summary>
        public void GetPVPInstances(int islandId = -1, bool isInstant = false)
        {
            isInstantTeleportation_ = isInstant;
            server_.SendGetPVPInstances(islandId);
        }
        
        public void GoHome()
        {
            // On a shared island the server is told the player is leaving before the state switch
            // starts.
            if (isCommonIsland_)
            {
                server_.SendPlayerQuitPVP();
            }
            GameStateSwitcher.LoadGameStateAsync(GameStateType.PrivateIsland);
        }
        
        public void GoToOtherPlayerIsland()
        {
            if (isCommonIsland_)
            {
                server_.SendPlayerQuitPVP();
            }
            GameStateSwitcher.LoadGameStateAsync(GameStateType.OtherPlayerIsland);
        }

        /// <summary>
        /// A list must have been received first, because PVPInstances is null until then. An
        /// unknown fork id does nothing.
        /// </summary>
        public void EnterPVP(string forkId)
        {
            if (PVPInstances.TryGetValue(forkId, out var pvpInstance))
            {
                // The target is saved before any quit so that EnterNextPVP can read it later from
                // DataStorage.
                SetNextPVP(pvpInstance);
                if (isCommonIsland_)
                {
                    isFromPvPtoPvp_ = true;
                    server_.SendPlayerQuitPVP();
                }
                else
                {
                    EnterNextPVP();
                }
            }
        }

        /// <summary>
        /// Writes the connection target into static DataStorage fields that EnterNextPVP and later
        /// states read.
        /// </summary>
        private void SetNextPVP(PVPInstanceModel pvpInstance)
        {
            DataStorage.unetUrl = pvpInstance.clientIp;
            DataStorage.unetPort = pvpInstance.port;
            DataStorage.islandId = pvpInstance.islandId;
            DataStorage.forkId = pvpInstance.forkId;
        }

        public void EnterNextPVP()
        {
            server_.SendEnterPVP(DataStorage.forkId, DataStorage.islandId);
        }

        private void OnDisconnectedFromUnet(object sender, EventArgs e)
        {
            if (isCommonIsland_ && isFromPvPtoPvp_)
            {
                GameStateSwitcher.LoadGameStateAsync(GameStateType.LimboIsland);
            }
            else
            {
                GameStateSwitcher.LoadGameStateAsync(GameStateType.PrivateIsland);
            }
        }
        
        private void OnPVPInstancesReceived(object sender, AmfObjectEventArgs e)
        {
            Log.Temp("OnPVPInstances Received:" + AmfHelper.AmfToString(e.amfObject));
            // Each reply replaces the whole dictionary, so instances missing from it disappear. A
            // repeated fork id keeps its last entry.
            var list = (AmfArray)e.amfObject.Properties["list"];
            PVPInstances = new Dictionary<string, PVPInstanceModel>();
            foreach (AmfObject amfPvpInstance in list.DenseElements)
            {
                var pvpInstance = new PVPInstanceModel();
                pvpInstance.clientIp = amfPvpInstance.Properties["client_ip"].ToString();
                // These unboxing casts expect the AMF values to arrive as boxed ints. start_time
                // goes through Convert and so also accepts other numeric types.
                pvpInstance.port = (int)amfPvpInstance.Properties["client_port"];
                pvpInstance.forkId = amfPvpInstance.Properties["fork_id"].ToString();
                pvpInstance.islandId = (int)amfPvpInstance.Properties["island_id"];
                pvpInstance.players = (int)amfPvpInstance.Properties["players"];
                pvpInstance.startTime = Convert.ToInt32(amfPvpInstance.Properties["start_time"]);
                // endTime is set only when the content has a nonzero ttl, and otherwise stays 0.
                // For example, a start of 1000 with a ttl of 600 gives 1600.
                if (ContentMap.CommonIslands.TryGetValue(pvpInstance.islandId, out var commonIslandEntry) && commonIslandEntry.ttl != 0)
                {
                    pvpInstance.endTime = pvpInstance.startTime + commonIslandEntry.ttl;
                }
                
                PVPInstances[pvpInstance.forkId] = pvpInstance;

                // An instant request enters the first listed instance and returns at once. The
                // dictionary then holds only that entry and PVPInstancesReceived is not raised.
                if (isInstantTeleportation_)
                {
                    isInstantTeleportation_ = false;
                    EnterPVP(pvpInstance.forkId);
                    return;
                }
            }

            PVPInstancesReceived?.Invoke(this, new EventArgs());
        }
        
        private void OnPVPInstancesEnter(object sender, AmfObjectEventArgs e)
        {
            GameStateSwitcher.LoadGameStateAsync(GameStateType.CommonIsland);
        }

        public override void Dispose()
        {
            server_.PVPInstancesReceived -= OnPVPInstancesReceived;
            server_.PVPInstanceEnter -= OnPVPInstancesEnter;
            server_.DisonnectedFromUnet -= OnDisconnectedFromUnet;
            base.Dispose();
        }
    }
}
