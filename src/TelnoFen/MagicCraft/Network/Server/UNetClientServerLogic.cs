/*
 * Drives the UNET session for the game client. Once connected, it registers a handler for each
 * server message id; SendReady asks for initial data, and each handler decodes its message and
 * raises the matching Server event. Scene status messages stream actors and voxels until one is
 * marked final. That first final message starts sync, after which every network tick sends the
 * local player's status while the base class watches for a receive timeout.
 */
namespace TelnoFen.MagicCraft.Network.Server
{
    using TelnoFen.MagicCraft.Data;

    using UnityEngine;
    using UnityEngine.Networking;

    public class UNetClientServerLogic : UNetClientServer
    {
        /// <summary>
        /// Guards the switch into sync so that it happens only once; Init resets it to false.
        /// </summary>
        private bool finalMessageRecieved;

        public UNetClientServerLogic()
        {
        }

        public override void Init()
        {
            this.finalMessageRecieved = false;
            base.Init();
            // Handlers can only be registered once Client exists, so registration waits for the
            // Connected event rather than happening in Init.
            this.Connected += this.HandleConnected;
        }

        private void HandleConnected(object sender, System.EventArgs e)
        {
            this.Client.RegisterHandler(ServerToClientMessageId.ACTORS_COUNT_CHANGED, this.HandleActorsCountChanged);
            this.Client.RegisterHandler(ServerToClientMessageId.SCENE_STATUS_CHANGED, this.HandleSceneStatusChangedBase);
            this.Client.RegisterHandler(ServerToClientMessageId.SEND_INITIAL_DATA, this.HandleInitialDataBase);
            this.Client.RegisterHandler(ServerToClientMessageId.ERROR, this.HangleError);
            this.Client.RegisterHandler(ServerToClientMessageId.SPAWN_LOOT, this.HandleSpawnLoot);
            this.Client.RegisterHandler(ServerToClientMessageId.DISCONNECTED, this.HandleDisconnected);
            this.Client.RegisterHandler(ServerToClientMessageId.ACTOR_LOOK_CHANGED, this.HandleActorLookChanged);
            this.Client.RegisterHandler(ServerToClientMessageId.ATTACK_SUCCEED, this.HandleAttackSucceed);
        }

        internal override void SendReady()
        {
            // The reply is handled by HandleInitialDataBase.
            RequestInitialData();
        }

        public override void Dispose()
        {
            this.Client.UnregisterHandler(ServerToClientMessageId.ACTORS_COUNT_CHANGED);
            this.Client.UnregisterHandler(ServerToClientMessageId.SCENE_STATUS_CHANGED);
            this.Client.UnregisterHandler(ServerToClientMessageId.SEND_INITIAL_DATA);
            this.Client.UnregisterHandler(ServerToClientMessageId.ERROR);
            this.Client.UnregisterHandler(ServerToClientMessageId.SPAWN_LOOT);
            this.Client.UnregisterHandler(ServerToClientMessageId.DISCONNECTED);
            this.Client.UnregisterHandler(ServerToClientMessageId.ACTOR_LOOK_CHANGED);
            this.Client.UnregisterHandler(ServerToClientMessageId.ATTACK_SUCCEED);

            // Removes only this class's status sender; base.Dispose removes the timeout check of
            // the same name.
            network.NetworkUpdate -= this.LocalNetworkUpdate;
            this.Connected -= this.HandleConnected;
            base.Dispose();
        }

        private void RequestInitialData()
        {
            Log.Info("REQUEST_INITIAL_DATA");
            var msg = new InitialMessage();
            // Only the player's user id, session id and hand item are filled in; spawn, slots,
            // loot and start time stay at their defaults.
            msg.player = new PlayerInfo();

            var sessionManager = SingletonManager.Get<SessionManager>();
            msg.player.userId = (int)sessionManager.Data["user_id"];
            msg.player.sid = sessionManager.Data["sid"].ToString();
            msg.playerLooksMessage = new PlayerLooksMessage() { hand = playerStatus_.handArtikul};
            this.Client.Send(ClientToServerMessageId.REQUEST_INITIAL_DATA, msg);
        }

        private void HandleActorsCountChanged(NetworkMessage netMsg)
        {
            ReportMessageRecieved();

            var data = netMsg.reader.ReadMessage<ActorsCountMessage>();
            // Builds one ActorData per entry in the same order; an empty array still raises
            // ActorsCountChanged with zero actors.
            var actors = new ActorData[data.initial.Length];
            for (var i = 0; i < data.initial.Length; i++)
            {
                var info = data.initial[i];
                actors[i] = new ActorData
                {
                    userId = info.player.userId,
                    persId = info.player.persId,
                    nickname = info.player.name,
                    skinId = info.player.skinId,
                    spawnPosition = info.spawnPosition,
                    handArtikul = info.playerLooksMessage.hand
                };
            }
            ReportActorCountChanged(actors);
        }

        private void HandleInitialDataBase(NetworkMessage netMsg)
        {
            var initial = netMsg.reader.ReadMessage<InitialMessage>();
            // Stored before the sync event, so status filtering and later outgoing updates use
            // this id.
            playerId_ = initial.player.userId;
            SyncPlayerData(new PlayerDataSyncEventArgs(
                                initial.slots,
                                initial.loot,
                                initial.spawnPosition,
                                initial.spawnRotation,
                                initial.startTime));
        }

        private void HandleSceneStatusChangedBase(NetworkMessage netMsg)
        {
            ReportMessageRecieved();
            var data = netMsg.reader.ReadMessage<LocationStatusMessage>();
            foreach (var actor in data.actorsStatus)
            {
                var userId = actor.userId;
                // The local player's own entry is skipped, so ActorStatusChanged carries only
                // other actors.
                if (userId == playerId_)
                {
                    continue;
                }
                // The quaternion is turned back into Euler angles; a rotation sent as (0, 370, 0)
                // comes back as about (0, 10, 0).
                ReportActorStatusChanged(userId, actor.position, actor.rotation.eulerAngles, actor.isDigging);
            }
            if (data.changedVoxels != null)
            {
                foreach (var voxelData in data.changedVoxels)
                {
                    ReportVoxelStateChanged(voxelData.chunkIndex3D, voxelData.voxelIndex3D, voxelData.value, voxelData.rotation);
                }

                // Before sync, a non-final batch of any size other than 100 is treated as final:
                // 37 voxels with final false still starts sync, while exactly 100 waits for more.
                if (!finalMessageRecieved && !data.final && data.changedVoxels.Length != 100)
                {
                    Log.Warning("Server didn't mark message as final!");
                    data.final = true;
                }
            }
            // Runs at most once, when the first final message arrives.
            if (data.final && !finalMessageRecieved)
            {
                finalMessageRecieved = true;
                // Subscribes this class's status sender; StartSync adds the base class's timeout
                // check, which is a different private method with the same name.
                this.network.NetworkUpdate += LocalNetworkUpdate;
                StartSync();
                ReportSyncStarted();
            }
        }

        private void HandleActorLookChanged(NetworkMessage netMsg)
        {
            // Every handler here except the disconnect, error and initial-data ones refreshes the
            // receive time first.
            ReportMessageRecieved();
            var data = netMsg.reader.ReadMessage<PlayerLooksMessage>();
            ReportActorLookChanged(data.userId, data.hand);
        }

        private void HandleAttackSucceed(NetworkMessage netMsg)
        {
            ReportMessageRecieved();
            var data = netMsg.reader.ReadMessage<AttackSucceedMessage>();
            ReportAttackSucceed(data.userId, data.damage);
        }

        private void HandleSpawnLoot(NetworkMessage netMsg)
        {
            ReportMessageRecieved();
            var data = netMsg.reader.ReadMessage<LootMessage>();
            // Only the item id and position are passed on; the message's lootId and count are not.
            this.LootSpawn(this, new SpawnLootEventArgs { artikulId = data.artikul, position = data.position });
        }

        private void HandleDisconnected(NetworkMessage netmsg)
        {
            // No payload is read; the message id alone raises DisonnectedFromUnet.
            UnetDisconnected();
        }

        private void HangleError(NetworkMessage netMsg)
        {
            var data = netMsg.reader.ReadMessage<ErrorMessage>();
            // Server errors go out through UnhandledError with a null sender and code -1.
            ReportError(null, new TelnoFen.Infrastructure.ErrorEventArguments(data.errorText, -1));
        }

        private void LocalNetworkUpdate(object sender, System.EventArgs args)
        {
            ActorStatusMessage msg = new ActorStatusMessage();
            msg.userId = playerId_;
            msg.position = playerStatus_.position;
            // Negative heights are clamped: a y of -2.5 is sent as 0.
            if (msg.position.y < 0)
            {
                msg.position.y = 0;
            }
            // The stored Euler rotation is packed into a quaternion for ActorStatusMessage.
            msg.rotation = Quaternion.Euler(playerStatus_.rotation);
            msg.isDigging = playerStatus_.isDigging;
            this.Client.Send(ClientToServerMessageId.PLAYER_ACTION_UPDATE, msg);
        }
    }
}
