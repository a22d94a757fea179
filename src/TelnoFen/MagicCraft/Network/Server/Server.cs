/*
 * Gives the client a server facade whose gameplay commands are virtual methods that only log an
 * error here, so a subclass must override each command it supports. PVP requests go over HTTP
 * through a LuaClientService. Results come back as events: HTTP completions raise the PVP events
 * only on a zero status, and protected Report and Sync methods let subclasses raise the other
 * events, since C# events can only be invoked from their declaring class. Init must run before
 * OnDataLoaded, which starts the ping timer on the service that Init created.
 */
namespace TelnoFen.MagicCraft.Network.Server
{
    using System;

    using TelnoFen.Infrastructure;
    using TelnoFen.MagicCraft.Content;
    using TelnoFen.Network.Client;
    using TelnoFen.VoxelEngine;

    using UnityEngine;

    public class Server : Singleton
    {
        /// <summary>
        /// Subclasses set this to the local user's id; UNetClientServerLogic uses it to filter its
        /// own actor out of status updates.
        /// </summary>
        public int playerId_ { get; protected set; }
        protected LuaClientService luaClientService;

        public event EventHandler<SpawnLootEventArgs> SpawnLoot;
        public event EventHandler<ErrorEventArguments> UnhandledError;
        public event EventHandler<ActorStatusEventArgs> ActorStatusChanged;
        public event EventHandler<VoxelStatusEventArgs> VoxelStatusChanged;
        public event EventHandler<ActorsCountEventArgs> ActorsCountChanged;
        public event EventHandler<ActorLookEventArgs> ActorLookChanged;
        /// <summary>
        /// Raised by UNetClientServer when the UNET client connects; UNetClientServerLogic
        /// registers its message handlers in response.
        /// </summary>
        public event EventHandler<EventArgs> Connected;
        /// <summary>
        /// Raised once, when the first status message marked final arrives.
        /// </summary>
        public event EventHandler<EventArgs> SyncStarted;
        public event EventHandler<PlayerDataSyncEventArgs> PlayerDataSync;
        /// <summary>
        /// Raised through ReportDisonnectedByTimeout, which the UNET subclass calls on every
        /// network tick while no message has arrived within the disconnect time.
        /// </summary>
        public event EventHandler<EventArgs> DisonnectedByTimeout;
        public event EventHandler<EventArgs> DisonnectedFromUnet;
        public event EventHandler<AmfObjectEventArgs> PVPInstancesReceived;
        public event EventHandler<AmfObjectEventArgs> PVPInstanceEnter;
        public event EventHandler<AmfObjectEventArgs> PVPCheckReceived;

        public override void Init()
        {
            this.luaClientService = new LuaClientService();
            // Routes the service's errors into UnhandledError; Dispose removes this subscription.
            this.luaClientService.OnError += this.ReportError;
        }

        public override void OnDataLoaded()
        {
            // Needs the luaClientService from Init, otherwise this dereferences null.
            luaClientService.InitPingTimer(ContentMap.ClientSettings.pingTimeInterval);
        }

        public override void Dispose()
        {
            base.Dispose();
            this.luaClientService.OnError -= this.ReportError;
        }

        internal virtual void Connect()
        {
            // The base version only logs; UNetClientServer overrides it to start the UNET client.
            Log.Error("Unknown command Connect");
        }

        internal virtual void SendReady()
        {
            // UNetClientServerLogic overrides this to request the initial data.
            Log.Error("Unknown command SendReady");
        }

        internal virtual void SendDestroyVoxelAndDropLoot(VoxelKey globalKey, ushort artikulId, Vector3 lootPosition, int lootId)
        {
            Log.Error("Unknown command SendDestroyVoxelAndDropLoot");
        }

        internal virtual void SendCreateLoot(ushort artikulId, int count, Vector3 lootPosition, int lootId)
        {
            Log.Error("Unknown command SendCreateLoot");
        }

        internal virtual void SendMoveLoot(ushort artikulId, Vector3 lootPosition, int lootId)
        {
            Log.Error("Unknown command SendMoveLoot");
        }

        internal virtual void SendDropLoot(string slotId, ushort artikulId, int count, Vector3 lootPosition, int lootId)
        {
            Log.Error("Unknown command SendDropLoot");
        }

        internal virtual void SendTakeLootAndPutToSlot(ushort articulId, int lootId, string slotName, int count)
        {
            Log.Error("Unknown command SendTakeLootAndPutToSlot");
        }

        internal virtual void SendCreateVoxel(VoxelKey globalKey, ushort articulId, string slotName, byte rotation = 0)
        {
            Log.Error("Unknown command SendCreateVoxel");
        }

        internal virtual void SendDestroyVoxel(VoxelKey globalKey, ushort articulId)
        {
            Log.Error("Unknown command SendDestroyVoxel");
        }

        internal virtual void SendMoveSlot(string fromSlotId, string toSlotId, ushort articulId, int count)
        {
            Log.Error("Unknown command SendMoveSlot");
        }

        internal virtual void SendSwapSlot(string fromSlotId, string toSlotId)
        {
            Log.Error("Unknown command SendSwapSlot");
        }

        internal virtual void SendCraftItemAdd(string slotId, ushort articulId, int count, string buildingRef)
        {
            Log.Error("Unknown command SendCraftItemAdd");
        }

        /// <summary>
        /// The two overloads choose the destination: a slot id here, a loot position and id in the
        /// next one.
        /// </summary>
        internal virtual void SendCraftItemDelete(ushort articulId, int count, string slotId, string buildingRef)
        {
            Log.Error("Unknown command SendCraftItemDelete to slot");
        }

        internal virtual void SendCraftItemDelete(ushort articulId, int count, Vector3 lootPosition, int lootId, string buildingRef)
        {
            Log.Error("Unknown command SendCraftItemDelete to loot");
        }

        internal virtual void SendCraftGetInstantResult(int recipeId, string buildingRef, int articulId, int count, int craftCount, string slotId)
        {
            Log.Error("Unknown command SendCraftGetResult to slot");
        }

        internal virtual void SendCraftGetResult(int recipeId, string buildingRef, int articulId, int count, Vector3 lootPosition, int lootId)
        {
            Log.Error("Unknown command SendCraftGetResult to loot");
        }

        internal virtual void SendPlayerLookChanged(ushort handArtikul)
        {
            Log.Error("Unknown command SendPlayerLookChanged");
        }

        internal virtual void SendUpdatePlayerTarget(int userId)
        {
            Log.Error("Unknown command SendUpdatePlayerTarget");
        }

        internal virtual void SendPlayerAttack(int userId)
        {
            Log.Error("Unknown command SendUpdatePlayerTarget");
        }

        internal virtual void SendPlayerQuitPVP()
        {
            Log.Error("Unknown command SendPlayerQuitPVP");
        }

        /// <summary>
        /// A hook that runs before the pvp_entry and pvp_check requests are built; it is empty here
        /// and is not called for pvp_instances.
        /// </summary>
        protected virtual void SendCommands()
        {
        }

        public void SendGetPVPInstances(int islandId = -1)
        {
            // BuildRequest names the command; the PVP methods then add fields by key and attach a
            // completion handler to the returned command.
            var request = luaClientService.BuildRequest("pvp_instances");
            // The default -1 leaves island_id out of the request: a call with 7 sends island_id 7,
            // and a call with no argument sends none.
            if (islandId != -1)
            {
                request["island_id"] = islandId;
            }

            var httpCommand = this.luaClientService.Send(request);
            // The reply arrives later through ReportGetPVPInstances, which raises
            // PVPInstancesReceived.
            httpCommand.Completed += this.ReportGetPVPInstances;
        }

        public void SendEnterPVP(string forkId, int islandId)
        { 
            SendCommands();
            var request = luaClientService.BuildRequest("pvp_entry");
            request["fork_id"] = forkId;
            request["island_id"] = islandId;
            
            var httpCommand = this.luaClientService.Send(request);
            httpCommand.Completed += this.ReportEnterPVP;
        }

        public void SendPVPCheck()
        {
            SendCommands();
            var request = luaClientService.BuildRequest("pvp_check");

            var httpCommand = this.luaClientService.Send(request);
            httpCommand.Completed += this.ReportPVPCheck;
        }

        private void ReportGetPVPInstances(object sender, EventArgs e)
        {
            // Expects the sender to be the HttpCommandTask that luaClientService.Send returned.
            var httpTask = (HttpCommandTask)sender;
            // Only status 0 raises the event; any other status raises nothing from this handler.
            if (httpTask.status == 0)
            {
                if (this.PVPInstancesReceived != null)
                {
                    this.PVPInstancesReceived(this, new AmfObjectEventArgs {amfObject = httpTask.responseAmf});
                }
            }
        }

        private void ReportEnterPVP(object sender, EventArgs e)
        {
            var httpTask = (HttpCommandTask)sender;
            // Same rule as in ReportGetPVPInstances: the response AMF object reaches
            // PVPInstanceEnter only on status 0.
            if (httpTask.status == 0)
            {
                if (this.PVPInstanceEnter != null)
                {
                    this.PVPInstanceEnter(this, new AmfObjectEventArgs {amfObject = httpTask.responseAmf});
                }
            }
        }

        private void ReportPVPCheck(object sender, EventArgs e)
        {
            var httpTask = (HttpCommandTask)sender;
            // The pvp_check reply reaches PVPCheckReceived only on status 0.
            if (httpTask.status == 0)
            {
                if (this.PVPCheckReceived != null)
                {
                    this.PVPCheckReceived(this, new AmfObjectEventArgs {amfObject = httpTask.responseAmf});
                }
            }
        }

        /// <summary>
        /// Ignores the incoming sender and raises the same args object again with this server as
        /// sender.
        /// </summary>
        protected void LootSpawn(object sender, SpawnLootEventArgs e)
        {
            if (SpawnLoot != null)
            {
                this.SpawnLoot(this, e);
            }
        }

        /// <summary>
        /// UNetClientServerLogic raises this once the initial-data reply is read, with slots, loot,
        /// spawn point and start time.
        /// </summary>
        protected void SyncPlayerData(PlayerDataSyncEventArgs e)
        {
            if (PlayerDataSync != null)
            {
                this.PlayerDataSync(this, e);
            }
        }

        /// <summary>
        /// Also serves as the handler for luaClientService.OnError and for server ERROR messages,
        /// so HTTP and UNET errors reach subscribers through the same event.
        /// </summary>
        protected void ReportError(object sender, ErrorEventArguments e)
        {
            if (this.UnhandledError != null)
            {
                this.UnhandledError(this, e);
            }
        }

        protected void UnetDisconnected()
        {
            if (DisonnectedFromUnet != null)
            {
                this.DisonnectedFromUnet(this, new EventArgs());
            }
        }

        /// <summary>
        /// The rotation arrives as Euler angles; UNetClientServerLogic converts the received
        /// quaternion before calling this.
        /// </summary>
        protected void ReportActorStatusChanged(int userId, Vector3 position, Vector3 rotation, bool isDigging)
        {
            if (ActorStatusChanged != null)
            {
                ActorStatusChanged(this, new ActorStatusEventArgs { userId = userId, position = position, rotation = rotation, isDigging = isDigging });
            }
        }

        /// <summary>
        /// The voxel id travels in the args' value field and the rotation in rot.
        /// </summary>
        protected void ReportVoxelStateChanged(int chunkIndex3D, int voxelIndex3D, ushort voxelId, byte rotation)
        {
            if (VoxelStatusChanged != null)
            {
                VoxelStatusChanged(this, new VoxelStatusEventArgs { chunkIndex3D = chunkIndex3D, voxelIndex3D = voxelIndex3D, value = voxelId, rot = rotation });
            }
        }

        protected void ReportDisonnectedByTimeout()
        {
            if (DisonnectedByTimeout != null)
            {
                DisonnectedByTimeout(this, new EventArgs());
            }
        }

        protected void ReportConnected()
        {
            if (Connected != null)
            {
                Connected(this, new EventArgs());
            }
        }

        protected void ReportSyncStarted()
        {
            if (SyncStarted != null)
            {
                SyncStarted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Passes the array itself, so subscribers see the same instance the caller built.
        /// </summary>
        protected void ReportActorCountChanged(ActorData[] actors)
        {
            if (ActorsCountChanged != null)
            {
                ActorsCountChanged(this, new ActorsCountEventArgs { actors = actors });
            }
        }

        protected void ReportActorLookChanged(int userId, ushort handArtikul)
        {
            if (ActorLookChanged != null)
            {
                ActorLookChanged(this, new ActorLookEventArgs(userId, handArtikul));
            }
        }

        /// <summary>
        /// Only logs the attack result; no event is raised for it.
        /// </summary>
        protected void ReportAttackSucceed(int userId, float damage)
        {
            Log.Temp("Attack succeed:" + userId + " dmg=" + damage);
        }
    }
}
