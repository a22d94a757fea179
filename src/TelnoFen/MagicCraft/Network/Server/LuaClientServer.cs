/*
 * Queues voxel, loot, slot and craft actions and sends them to the server together as one
 * "island_actions" request, stamped with the player's voxel position. A batch goes out when the
 * queue reaches LuaServerCommands.STACK_COUNT, when the repeating save timer fires, on Dispose, or
 * just before an instant craft request. Init must run before any Send method, because it creates
 * the batch holder and fetches PlayerStatus. The timer exists only once OnDataLoaded has run. Each
 * Send method fills one LuaServerCommand and sets its optional fields only when a value is given.
 */
using System;
using UnityEngine;
using Interlace.Amf;
using System.Diagnostics;

using TelnoFen.Utils;
using TelnoFen.Infrastructure;

using CDebug = System.Diagnostics.Debug;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.VoxelEngine;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Data;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Content;

namespace TelnoFen.MagicCraft.Network.Server
{
    public abstract class LuaClientServer : Server
    {
        /// <summary>
        /// Pending batch: AddServerCommand appends to its queue, and SendCommands writes the whole
        /// batch into a request.
        /// </summary>
        private VoxelActionsServerCommand commands_;
        /// <summary>
        /// Read only when a batch is sent, so the position in a request is the player's position at
        /// send time, not when each action happened.
        /// </summary>
        protected PlayerStatus playerStatus_;

        public override void Init()
        {
            base.Init();
            SingletonManager.Get(out playerStatus_);
            commands_ = new VoxelActionsServerCommand();
        }

        public override void Dispose()
        {
            // Sends whatever is still queued before base disposal runs.
            SendCommands();
            base.Dispose();
        }

        protected override void SendCommands()
        {
            // An empty queue sends nothing, so timer ticks with no actions cost no request.
            if (commands_.voxelServerCommands.Count > 0)
            {
                var request = luaClientService.BuildRequest("island_actions");
                // The request position is converted to a voxel key and its y is clamped at 0. For
                // example, a key with y of -4 is sent with y 0.
                commands_.position = new VoxelKey(playerStatus_.position);
                if (commands_.position.y < 0)
                    commands_.position.y = 0;

                commands_.FillRequest(request);
                luaClientService.Send(request);
            }
        }

        protected void AddServerCommand(LuaServerCommand command)
        {
            commands_.voxelServerCommands.Enqueue(command);
            TrySendCommands();
        }

        protected void TrySendCommands()
        {
            // Every add checks this limit, so a batch normally goes out as soon as the count
            // equals STACK_COUNT.
            if (commands_.voxelServerCommands.Count >= LuaServerCommands.STACK_COUNT)
                SendCommands();
        }

        protected abstract void SendLogout();
    }

    /// <summary>
    /// Concrete server that turns game actions into queued commands, except craft results and
    /// logout, which are sent at once as their own requests.
    /// </summary>
    public class LuaClientServerLogic : LuaClientServer
    {
        PlayerManager playerManager_;
        SlotManager slotManager_;
        UnityTimer timer_;

        public LuaClientServerLogic()
        {
        }

        public override void Init()
        {
            base.Init();
            SingletonManager.Get(out playerManager_);
            SingletonManager.Get(out slotManager_);
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            // Built here rather than in Init because its interval comes from
            // ContentMap.ClientSettings. Each tick flushes the queue.
            timer_ = new UnityTimer(ContentMap.ClientSettings.timeToSaveInterval, true);
            timer_.repeat = true;

            timer_.Completeted += HandleTimer;
        }

        public override void Dispose()
        {
            // The timer is null if OnDataLoaded never ran.
            if (timer_ != null)
                timer_.Stop();
            base.Dispose();
        }

        void HandleTimer()
        {
            SendCommands();
        }

        internal override void SendCreateVoxel(VoxelKey globalKey, ushort articulId, string slotName, byte rotation = 0)
        {
            var item = new LuaServerCommand("voxel_create");
            item.artikulId = articulId;
            item.slot_id = slotName;
            item.position = globalKey;
            // Rotation 0 leaves the field unset in the command.
            if (rotation != 0)
                item.rotation = rotation;

            AddServerCommand(item);
        }

        internal override void SendDestroyVoxelAndDropLoot(VoxelKey sourceVoxelGlobalKey, ushort artikulId, Vector3 lootPosition, int lootId)
        {
            var item = new LuaServerCommand("voxel_destroy");
            item.position = sourceVoxelGlobalKey;
            item.artikulId = artikulId;
            item.lootId = lootId;
            item.lootPosition = lootPosition;
            AddServerCommand(item);
        }

        internal override void SendMoveLoot(ushort artikulId, Vector3 lootPosition, int lootId)
        {
            var item = new LuaServerCommand("loot_move");
            item.artikulId = artikulId;
            item.lootId = lootId;
            item.lootPosition = lootPosition;
            AddServerCommand(item);
        }

        internal override void SendDropLoot(string slotId, ushort artikulId, int count, Vector3 lootPosition, int lootId)
        {
            var item = new LuaServerCommand("loot_drop");
            item.slot_id = slotId;
            item.artikulId = artikulId;
            item.count = count;
            item.lootId = lootId;
            item.lootPosition = lootPosition;
            AddServerCommand(item);
        }

        internal override void SendTakeLootAndPutToSlot(ushort articulId, int lootId, string slotName, int count)
        {
            var item = new LuaServerCommand("loot_take");
            item.lootId = lootId;
            item.artikulId = articulId;
            item.slot_id = slotName;
            item.count = count;
            AddServerCommand(item);
        }

        internal override void SendMoveSlot(string fromSlotId, string toSlotId, ushort articulId, int count)
        {
            var item = new LuaServerCommand("slot_move");
            item.from_slot_id = fromSlotId;
            item.to_slot_id = toSlotId;
            item.artikulId = articulId;
            item.count = count;
            AddServerCommand(item);
        }

        internal override void SendSwapSlot(string fromSlotId, string toSlotId)
        {
            var item = new LuaServerCommand("slot_swap");
            item.from_slot_id = fromSlotId;
            item.to_slot_id = toSlotId;
            AddServerCommand(item);
        }
        
        internal override void SendCraftItemAdd(string slotId, ushort articulId, int count, string buildingRef)
        {
            var item = new LuaServerCommand("craft_item_add");
            item.slot_id = slotId;
            item.artikulId = articulId;
            item.count = count;
            // An empty building ref is left out of the command.
            if (buildingRef != String.Empty)
                item.buildingRef = buildingRef;

            AddServerCommand(item);
        }

        internal override void SendCraftItemDelete(ushort articulId, int count, Vector3 lootPosition, int lootId, string buildingRef)
        {
            var item = new LuaServerCommand("craft_item_delete");
            item.artikulId = articulId;
            item.count = count;
            item.lootPosition = lootPosition;
            item.lootId = lootId;
            if (buildingRef != String.Empty)
                item.buildingRef = buildingRef;

            AddServerCommand(item);
        }

        /// <summary>
        /// Same command as the loot overload above, but the removed craft item goes to a slot
        /// instead of becoming loot at a position.
        /// </summary>
        internal override void SendCraftItemDelete(ushort articulId, int count, string slotId, string buildingRef)
        {
            var item = new LuaServerCommand("craft_item_delete");
            item.artikulId = articulId;
            item.count = count;
            item.slot_id = slotId;
            if (buildingRef != String.Empty)
                item.buildingRef = buildingRef;

            AddServerCommand(item);
        }

        internal override void SendCraftGetInstantResult(int recipeId, string buildingRef, int articulId, int count, int craftCount, string slotId)
        {
            // Flushes queued actions first, so they are sent before this immediate request. The
            // request itself bypasses the queue.
            SendCommands();

            var request = luaClientService.BuildRequest("craft_get_instant_result");
            request["recipe_id"] = recipeId;
            request["artikul_id"] = articulId;
            request["cnt"] = count;
            request["craft_cnt"] = craftCount;
            // Empty slot id or building ref strings leave their keys out of the request.
            if (slotId != String.Empty)
                request["slot_id"] = slotId;
            if (buildingRef != String.Empty)
                request["building_ref"] = buildingRef;

            luaClientService.Send(request);
        }

        protected override void SendLogout()
        {
            var request = luaClientService.BuildRequest("logout");
            // Takes the position from the player actor's transform rather than PlayerStatus, and
            // sends the selected slot's name with it.
            var globalKey = new VoxelKey(playerManager_.PlayerActor.GameObject.transform.position);
            request["position"] = globalKey.ToRequest();
            request["cur_slot_id"] = slotManager_.SelectedSlot.name;
            luaClientService.Send(request);
        }
    }
}
