/*
 * Links a loaded island sandbox to the server. The constructor loads the island, adds graphics and
 * interaction, and wires voxel, loot and hand-item events to server send calls. Server errors,
 * loot spawns and player sync flow back into the voxel map, loot and slots, and the time limit.
 * Activate must follow construction to build the UI and hook slot and craft events; Dispose
 * unhooks those only if Activate ran. On resume from pause, it restarts into the Enter state if
 * the splash screen is still visible, and otherwise pings and restarts only when the ping fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using TelnoFen.Utils;
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine;


using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Network.Server;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Infrastructure;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Models;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;

namespace TelnoFen.Network.Client
{
    public class ClientServerManager
    {
        /// <summary>
        /// Raised at the end of HandlePlayerDataSync, after slots, loot and the end time are
        /// applied.
        /// </summary>
        public event EventHandler<EventArgs> PlayerDataSynced;

        public VoxelSandbox voxelSandbox;

        /// <summary>
        /// Set by Activate. Dispose uses it to unhook only the slot and craft handlers that were
        /// actually hooked.
        /// </summary>
        private bool activated_;

        private BuildingsManager buildingsManager_;
        private CameraManager cameraManager_;
        private CraftManager craftManager_;
        private UnityEvent unityEvent_;
        private HttpService httpService_;
        private Island currentIsland_;
        private TelnoFen.MagicCraft.Network.Server.Server server_;
        private SlotManager slotManager_;
        private SplashScreenManager splashScreenManager_;
        private TimeManager timeManager_;
        private VoxelManager voxelManager_;

        public ClientServerManager(Island island)
        {
            SingletonManager.Get(out splashScreenManager_);
            SingletonManager.Get(out voxelManager_);
            SingletonManager.Get(out server_);
            SingletonManager.Get(out slotManager_);
            SingletonManager.Get(out craftManager_);
            SingletonManager.Get(out buildingsManager_);
            SingletonManager.Get(out cameraManager_);
            SingletonManager.Get(out voxelSandbox);
            SingletonManager.Get(out timeManager_);
            SingletonManager.Get(out httpService_);

            SingletonManager.Get(out unityEvent_);
            unityEvent_.Subscribe(UnityEventType.ApplicationPause, OnPause);

            server_.UnhandledError += HandleServerError;
            server_.SpawnLoot += HandleSpawnLoot;
            server_.PlayerDataSync += HandlePlayerDataSync;
            currentIsland_ = island;

            // Resets the end time to 0. HandlePlayerDataSync replaces it only when the island has
            // a nonzero lifetime.
            timeManager_.SetEndTime(0);
            voxelSandbox.LoadIsland(currentIsland_, true);
            voxelSandbox.AddGraphics();
            voxelSandbox.AddInteraction();

            voxelSandbox.VoxelInteraction.VoxelValueChanged += HandleVoxelValueChanged;
            voxelSandbox.VoxelInteraction.VoxelDestroyed += SendVoxelDestroyed;
            voxelSandbox.VoxelInteraction.InteractiveVoxelClicked += HandleInteractiveVoxelClicked;
            voxelSandbox.VoxelInteraction.InteractiveVoxelAdded += HandleInteractiveVoxelAdded;
            voxelSandbox.VoxelInteraction.InteractiveVoxelRemoved += HandleInteractiveVoxelRemoved;
            voxelSandbox.VoxelInteraction.LootManager.LootStatusChanged += HandleLootStatusChanged;
            voxelSandbox.VoxelInteraction.HandItemChanged += HandleHandItemChanged;

            // Zero pose until the server's player sync supplies the real spawn position and
            // rotation.
            SetSpawnPosition(Vector3.zero, Vector3.zero);
        }

        void OnPause()
        {
            // The handler runs on both pause and resume but acts only when the application is no
            // longer paused.
            if (!unityEvent_.Paused)
            {
                if (splashScreenManager_.SplashScreen.isVisible)
                {
                    Restart();
                }
                else
                {
                    var task = httpService_.Send("ping");
                    // The ping result arrives later through InstantPingComplites.
                    task.Completed += InstantPingComplites;
                }
            }
        }

        void InstantPingComplites(object sender, EventArgs e)
        {
            var task = (HttpCommandTask)sender;
            // Only a failed ping restarts; a successful one does nothing.
            if (!task.success)
            {
                Log.Info("PING HttpCommandTask status: {0}. Restart!", task.status);
                Restart();
            }
        }

        public void Activate()
        {
            voxelSandbox.BuildUI();
            voxelSandbox.PlayerWindowsManager.MessagePopupButtonClicked += HandleMessagePopupButtonClicked;

            // Slot and craft events are hooked only after the UI is built. Drops from both the
            // craft manager and the slot manager go to DropItemToLoot.
            slotManager_.SlotContentsSwapped += SwapSlots;
            slotManager_.SlotContentsMoved += MoveSlots;
            slotManager_.CraftSlotAdded += CraftSlotAdd;
            slotManager_.CraftSlotDeleted += CraftSlotDelete;
            craftManager_.OnCraftGetResult += GetCraftResult;
            craftManager_.OnCraftDropItem += DropItemToLoot;
            slotManager_.OnDropItemToLoot += DropItemToLoot;

            slotManager_.UpdatePlayerPanel();

            activated_ = true;
            splashScreenManager_.HideSplashScreen();
        }

        public void Dispose()
        {
            unityEvent_.Unsubscribe(UnityEventType.ApplicationPause, OnPause);
            server_.UnhandledError -= HandleServerError;
            server_.SpawnLoot -= HandleSpawnLoot;
            server_.PlayerDataSync -= HandlePlayerDataSync;
            voxelSandbox.Dispose();
            voxelSandbox.VoxelInteraction.VoxelValueChanged -= HandleVoxelValueChanged;
            voxelSandbox.VoxelInteraction.VoxelDestroyed -= SendVoxelDestroyed;
            voxelSandbox.VoxelInteraction.InteractiveVoxelClicked -= HandleInteractiveVoxelClicked;
            voxelSandbox.VoxelInteraction.InteractiveVoxelAdded -= HandleInteractiveVoxelAdded;
            voxelSandbox.VoxelInteraction.InteractiveVoxelRemoved -= HandleInteractiveVoxelRemoved;
            voxelSandbox.VoxelInteraction.LootManager.LootStatusChanged -= HandleLootStatusChanged;
            voxelSandbox.VoxelInteraction.HandItemChanged -= HandleHandItemChanged;

            // These handlers were added only by Activate, so removing them is skipped when it
            // never ran.
            if (activated_)
            {
                slotManager_.SlotContentsSwapped -= SwapSlots;
                slotManager_.SlotContentsMoved -= MoveSlots;
                slotManager_.CraftSlotAdded -= CraftSlotAdd;
                slotManager_.CraftSlotDeleted -= CraftSlotDelete;
                craftManager_.OnCraftGetResult -= GetCraftResult;
                craftManager_.OnCraftDropItem -= DropItemToLoot;
                slotManager_.OnDropItemToLoot -= DropItemToLoot;
            }
        }

        public void SetSpawnPosition(Vector3 pos, Vector3 rot)
        {
            slotManager_.playerSpawnPosition = pos;
            slotManager_.playerSpawnRotation = rot;
        }

        public void StartVoxelSandbox()
        {
            voxelSandbox.Start();
        }

        #region HandlersSend

        void CraftSlotAdd(object sender, CraftSlotAddRemoveArgs e)
        {
            server_.SendCraftItemAdd(e.Slot, e.Artikul, e.Count, e.BuildingRef);
        }

        void CraftSlotDelete(object sender, CraftSlotAddRemoveArgs e)
        {
            server_.SendCraftItemDelete(e.Artikul, e.Count, e.Slot, e.BuildingRef);
        }

        void DropItemToLoot(object sender, DropItemToLootArgs e)
        {
            var place = cameraManager_.PlayerCamera.transform;
            // A drop from the player lands 3 units in front of the camera. For example, a camera
            // at (0,10,0) facing +z gives (0,10,3). Any other drop uses the position from the
            // event.
            var spawnPosition = e.IsDropFromPlayer ? place.position + place.forward * 3 : e.Position;
            var lootManager = voxelSandbox.VoxelInteraction.LootManager;
            lootManager.SpawnLoot(e.ArticulId, spawnPosition, e.FromRef, null, e.Count, e.IsDropFromCraft, false);
        }

        void GetCraftResult(object sender, CraftGetResultArgs e)
        {
            server_.SendCraftGetInstantResult(e.RecipeId, e.BuildingRef, e.ArticulId, e.Count, e.CraftCount, e.SlotId);
        }

        void HandleHandItemChanged(object sender, VoxelEventArgs e)
        {
            server_.SendPlayerLookChanged(e.ArticulId);
        }

        void HandleInteractiveVoxelAdded(object sender, InteractiveVoxelArgs e)
        {
            buildingsManager_.AddBuilding(e.BuildingRef, e.BuildingType, e.X, e.Y, e.Z);
        }

        void HandleInteractiveVoxelClicked(object sender, InteractiveVoxelArgs e)
        {
            buildingsManager_.OpenBuilding(e.BuildingRef);
        }

        void HandleInteractiveVoxelRemoved(object sender, InteractiveVoxelArgs e)
        {
            buildingsManager_.RemoveBuilding(e.BuildingRef, e.BuildingType);
        }

        /// <summary>
        /// Turns loot events from the loot manager into the matching server commands.
        /// </summary>
        void HandleLootStatusChanged(object sender, LootEventArgs e)
        {
            var loot = e.loot;
            switch (e.type)
            {
                case LootEventType.SpawnLoot:
                    // Checked in order: loot from a broken voxel is reported as a voxel destroy
                    // first, then craft removal, then spawnForUnet creation, and otherwise a drop
                    // from the slot named by idFrom.
                    if (loot.sourceVoxelGlobalKey != null)
                    {
                        server_.SendDestroyVoxelAndDropLoot((VoxelKey)loot.sourceVoxelGlobalKey, loot.articulId,
                            loot.GameObject.transform.position, loot.Id);
                    }
                    else if (loot.spawnFromCraft)
                    {
                        server_.SendCraftItemDelete(loot.articulId, loot.count, loot.GameObject.transform.position,
                            loot.Id, loot.idFrom);
                    }
                    else if (loot.spawnForUnet)
                    {
                        server_.SendCreateLoot(loot.articulId, loot.count, loot.GameObject.transform.position, loot.Id);
                    }
                    else
                        server_.SendDropLoot(loot.idFrom, loot.articulId, loot.count, loot.GameObject.transform.position, loot.Id);
                    break;
                case LootEventType.MoveLoot:
                    server_.SendMoveLoot(loot.articulId, loot.GameObject.transform.position, loot.Id);
                    break;
                case LootEventType.TakeLoot:
                    SlotModel slotModel;
                    // The take is sent only when a panel or backpack slot accepts the item.
                    // Otherwise nothing is sent and the slots stay unchanged.
                    if (TryAddToPanelOrBackpack(e.loot.articulId, loot.count, out slotModel))
                        server_.SendTakeLootAndPutToSlot(loot.articulId, loot.Id, slotModel.name, loot.count);
                    break;
            }
        }

        void HandleMessagePopupButtonClicked(object sender, EventArgs e)
        {
            GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
        }

        void HandlePlayerDataSync(object sender, PlayerDataSyncEventArgs e)
        {
            SetSpawnPosition(e.spawnPosition, e.spawnRotation);

            // Slots are reset first, then each slot from the server is written over them by name.
            SlotLogic.InitSlots(slotManager_.slots, creativeMode: false, useStorage: true);
            for (int i = 0; i < e.slots.Length; i++)
            {
                var slot = e.slots[i];
                SlotLogic.SetSlot(slotManager_.slots, slot.name, slot.artikul, slot.count);
            }

            // Replaces any earlier loot list completely with the server's loot, then spawns
            // objects for it.
            slotManager_.loot = new List<LootItem>();
            for (int i = 0; i < e.loot.Length; i++)
            {
                var loot = e.loot[i];
                slotManager_.loot.Add(new LootItem(loot.artikulId, loot.position, loot.lootId) { count = loot.count });
            }
            voxelSandbox.VoxelInteraction.LootManager.SpawnInitialLootItems();

            slotManager_.UpdatePlayerPanel();
            // A lifetime of 0 keeps the end time set in the constructor. For example, a start time
            // of 1000 and a lifetime of 600 give an end time of 1600.
            if (currentIsland_.CommonIslandLifeTime != 0)
                timeManager_.SetEndTime(e.startTime + currentIsland_.CommonIslandLifeTime);

            if (PlayerDataSynced != null)
                PlayerDataSynced(this, new EventArgs());
        }

        void HandleServerError(object sender, ErrorEventArguments e)
        {
            DialogueManager dialogueManager;
            SingletonManager.Get(out dialogueManager);
            // For info-type codes, the voxel named in the message becomes the error block and
            // voxel interaction is disabled. HandleError then runs for every code.
            if (dialogueManager.IsInfo(e.ErrorCode))
            {
                TryGetErrorVoxel(e.Message);
                voxelSandbox.VoxelInteraction.enabled = false;
            }
            dialogueManager.HandleError(e.ErrorCode, string.Format("Server error {0}", e.Message));
        }

        void HandleSpawnLoot(object sender, SpawnLootEventArgs e)
        {
            // Spawns one item offset half a unit on each axis, so (2,5,7) becomes (2.5,5.5,7.5).
            voxelSandbox.VoxelInteraction.LootManager.SpawnLoot(e.artikulId, e.position + Vector3.one * 0.5f, null, null,
                1, false, true);
        }

        void HandleVoxelValueChanged(object sender, VoxelEventArgs args)
        {
            // A nonzero value means a block was placed, which costs one item from the selected
            // slot. Removals arrive separately through VoxelDestroyed.
            if (args.Voxel.Value != 0)
            {
                var selectedSlot = slotManager_.SelectedSlot;
                // Read before the slot may be cleared below.
                var handItemId = voxelSandbox.VoxelInteraction.HandArticulId;
                selectedSlot.count--;
                // Placing the last item, for example count 1 going to 0, also clears the slot's
                // artikul and refreshes the sandbox's slot.
                if (selectedSlot.count == 0)
                {
                    selectedSlot.artikul = 0;
                    voxelSandbox.UpdateSlot();
                }
                slotManager_.UpdatePlayerPanelSlot(selectedSlot);

                server_.SendCreateVoxel(args.GlobalKey, handItemId, selectedSlot.name, args.Voxel.Rotation);
            }
        }

        void MoveSlots(object sender, SlotMoveArgs e)
        {
            server_.SendMoveSlot(e.SlotFrom, e.SlotTo, e.Artikul, e.Count);
        }

        void Restart()
        {
            GameStateSwitcher.LoadGameStateAsync(GameStateType.Enter);
        }

        void SendVoxelDestroyed(object sender, VoxelDestroyArgs e)
        {
            server_.SendDestroyVoxel(e.GlobalKey, 0);
        }

        void SwapSlots(object sender, SlotSwapArgs e)
        {
            server_.SendSwapSlot(e.SlotFrom, e.SlotTo);
        }

        bool TryAddToPanelOrBackpack(ushort articulId, int count, out SlotModel slot)
        {
            // Searches the 'p' and 'b' slot groups for a slot that fits this item and count. On
            // success, it adds the count and refreshes the panel; on failure, nothing changes.
            if (slotManager_.GetFirstAvalibleSlot('p', 'b', articulId, count, out slot))
            {
                slot.artikul = articulId;
                slot.count += count;
                slotManager_.UpdatePlayerPanelSlot(slot);

                return true;
            }
            return false;
        }

        void TryGetErrorVoxel(string message)
        {
            try
            {
                // Expects "voxel X Y Z" in the message, so "voxel 12 3 40" gives the key
                // (12,3,40). With no match, or with negative coordinates, int.Parse fails on an
                // empty group and the catch only logs.
                var regex = new Regex("voxel (\\d+) (\\d+) (\\d+)");
                var match = regex.Match(message);
                var globalKey = new VoxelKey(
                    int.Parse(match.Groups[1].Value),
                    int.Parse(match.Groups[2].Value),
                    int.Parse(match.Groups[3].Value)
                );

                int chunkIndex3D, index3D;
                VoxelMath.GlobalKeyToIndex3D(globalKey, out chunkIndex3D, out index3D);
                // The error block id from client settings overwrites the voxel at the parsed
                // position.
                ushort errorVoxel = (ushort)ContentMap.ClientSettings.errorBlock;
                var chunk = voxelManager_.map[chunkIndex3D];            
                chunk.SetVoxel(index3D, errorVoxel, false, true, null);
            }
            catch
            {
                Log.Info("TryGetErrorVoxel from \"{0}\" failed", message);
            }
        }
        #endregion
    }
}
