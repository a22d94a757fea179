/*
 * Implements the server commands over a UNET NetworkClient: each Send method fills a message and
 * sends it under its ClientToServerMessageId, and Connect starts the client through the manager
 * that HighLevelNetworkConductor created. It also keeps a receive timeout: subclasses call
 * ReportMessageRecieved for each incoming message, and StartSync resets the clock and subscribes a
 * check on every tick that raises DisonnectedByTimeout. Init must run before Connect, and Connect
 * before any Send.
 */
using TelnoFen.MagicCraft.Network;

namespace TelnoFen.MagicCraft.Network.Server
{
    using UnityEngine;
    using UnityEngine.Networking;

    public abstract class UNetClientServer : Server
    {
        public NetworkClient Client { get; private set; }

        /// <summary>
        /// Taken from SingletonManager in Init, along with playerStatus_.
        /// </summary>
        protected HighLevelNetworkConductor network;
        protected PlayerStatus playerStatus_;

        /// <summary>
        /// Holds the Time.timeSinceLevelLoad of the last received message; loading a scene restarts
        /// that clock.
        /// </summary>
        private float lastPackageTime_;

        protected UNetClientServer()
        {
        }

        public override void Dispose()
        {
            // The SEND_INITIAL_DATA handler is the one registered by the subclass; Client is null
            // if Connect never ran.
            Client.UnregisterHandler(ServerToClientMessageId.SEND_INITIAL_DATA);
            Log.Info("DisconnectFromServer");
            // Handlers are removed before StopClient and the static NetworkManager.Shutdown, and
            // base.Dispose runs last to drop the Lua error subscription.
            network.CurrentNetworkManager.ClientConnected -= HandleClientConnected;
            network.NetworkUpdate -= LocalNetworkUpdate;
            network.CurrentNetworkManager.StopClient();
            Log.Info("NetworkManager.Shutdown");
            NetworkManager.Shutdown();
            base.Dispose();
        }

        public override void Init()
        {
            base.Init();

            SingletonManager.Get(out playerStatus_);
            SingletonManager.Get(out network);
        }

        internal override void Connect()
        {
            // Subscribed before StartClient, so the handler is in place before any connect
            // callback can arrive.
            network.CurrentNetworkManager.ClientConnected += HandleClientConnected;
            // StartClient returns the NetworkClient that every Send method and the subclass's
            // handler registration use.
            Client = network.CurrentNetworkManager.StartClient();
        }

        internal override void SendCreateVoxel(VoxelEngine.VoxelKey globalKey, ushort articulId, string slotName, byte rotation = 0)
        {
            VoxelStateChangeMessage msg = new VoxelStateChangeMessage();
            // The global key is split into the chunk and voxel 3D indices that the message
            // carries.
            VoxelEngine.VoxelMath.GlobalKeyToIndex3D(globalKey, out msg.chunkIndex3D, out msg.voxelIndex3D);
            msg.value = articulId;
            msg.slotName = slotName;
            msg.rotation = rotation;
            Client.Send(ClientToServerMessageId.VOXEL_CREATE, msg);
        }
        /// <summary>
        /// Reuses the create message with only the indices and item id set; slotName and rotation
        /// stay at their defaults.
        /// </summary>
        internal override void SendDestroyVoxel(VoxelEngine.VoxelKey globalKey, ushort articulId)
        {
            VoxelStateChangeMessage msg = new VoxelStateChangeMessage();
            VoxelEngine.VoxelMath.GlobalKeyToIndex3D(globalKey, out msg.chunkIndex3D, out msg.voxelIndex3D);
            msg.value = articulId;
            Client.Send(ClientToServerMessageId.VOXEL_DESTROY, msg);
        }
        internal override void SendCreateLoot(ushort artikulId, int count, Vector3 lootPosition, int lootId)
        {
            var msg = new LootMessage();
            msg.artikul = artikulId;
            msg.position = lootPosition;
            msg.lootId = lootId;
            msg.count = count;
            Client.Send(ClientToServerMessageId.CREATE_LOOT, msg);
        }

        /// <summary>
        /// Only the item id, position and loot id are set; count stays 0.
        /// </summary>
        internal override void SendMoveLoot(ushort artikulId, Vector3 lootPosition, int lootId)
        {
            var msg = new LootMessage();
            msg.artikul = artikulId;
            msg.position = lootPosition;
            msg.lootId = lootId;
            Client.Send(ClientToServerMessageId.MOVE_LOOT, msg);
        }

        internal override void SendDropLoot(string slotId, ushort artikulId, int count, Vector3 lootPosition, int lootId)
        {
            var msg = new LootMessage();
            msg.artikul = artikulId;
            msg.position = lootPosition;
            msg.lootId = lootId;
            msg.count = count;
            msg.slotName = slotId;
            Client.Send(ClientToServerMessageId.DROP_LOOT, msg);
        }

        /// <summary>
        /// No position is set; the loot id, slot and count go to the server.
        /// </summary>
        internal override void SendTakeLootAndPutToSlot(ushort articulId, int lootId, string slotName, int count)
        {
            var msg = new LootMessage();
            msg.artikul = articulId;
            msg.lootId = lootId;
            msg.slotName = slotName;
            msg.count = count;
            Client.Send(ClientToServerMessageId.TAKE_LOOT, msg);
        }
        internal override void SendMoveSlot(string fromSlotId, string toSlotId, ushort articulId, int count)
        {
            var msg = new SlotsMessage();
            msg.slotA = fromSlotId;
            msg.slotB = toSlotId;
            msg.count = count;
            Client.Send(ClientToServerMessageId.MOVE_SLOT,msg);
        }

        /// <summary>
        /// Uses the same SlotsMessage as a move but with no count, sent under SWAP_SLOTS.
        /// </summary>
        internal override void SendSwapSlot(string fromSlotId, string toSlotId)
        {
            // swap
            SlotsMessage msg = new SlotsMessage();
            msg.slotA = fromSlotId;
            msg.slotB = toSlotId;
            Client.Send(ClientToServerMessageId.SWAP_SLOTS, msg);
        }
 
        internal override void SendPlayerLookChanged(ushort handArtikul)
        {
            var msg = new PlayerLooksMessage();
            msg.hand = handArtikul;
            Client.Send(ClientToServerMessageId.PLAYER_LOOK_UPDATE, msg);
        }

        /// <summary>
        /// Target and attack share PlayerTargetMessage, so only the message id tells the server
        /// which one is meant.
        /// </summary>
        internal override void SendUpdatePlayerTarget(int userId)
        {
            var msg = new PlayerTargetMessage();
            msg.userId = userId;
            Client.Send(ClientToServerMessageId.UPDATE_PLAYER_TARGET, msg);
        }

        internal override void SendPlayerAttack(int userId)
        {
            var msg = new PlayerTargetMessage();
            msg.userId = userId;
            Client.Send(ClientToServerMessageId.PLAYER_ATTACK, msg);
        }

        internal override void SendPlayerQuitPVP()
        {
            // Quit needs no payload, so an empty NullMessage carries the id.
            Client.Send(ClientToServerMessageId.PLAYER_QUIT, new NullMessage());
        }

        /// <summary>
        /// Calling this from each message handler is what keeps LocalNetworkUpdate from timing out.
        /// </summary>
        protected void ReportMessageRecieved()
        {
            lastPackageTime_ = Time.timeSinceLevelLoad;
        }

        protected void StartSync()
        {
            // Resetting first prevents an immediate timeout: with the clock at 40 and no earlier
            // message, lastPackageTime_ would still be 0 and the first tick would fire.
            lastPackageTime_ = Time.timeSinceLevelLoad;
            network.NetworkUpdate += LocalNetworkUpdate;
        }

        private void HandleClientConnected(object sender, NetworkManagerEventArgs e)
        {
            // Raises Connected, which UNetClientServerLogic uses to register its message handlers.
            Log.Info("Client connected to server, connection: {0}", Client.connection);
            ReportConnected();
        }

        private void LocalNetworkUpdate(object sender, System.EventArgs e)
        {
            // With a disconnectTime of 5 and the last message at 12.0, the event fires on any tick
            // after 17.0 and keeps firing on every tick until a new message resets the time.
            if (Time.timeSinceLevelLoad - lastPackageTime_ > DataStorage.disconnectTime)
            {
                ReportDisonnectedByTimeout();
            }
        }
    }
}
