/*
 * Holds every slot list, keyed by slot code, and turns player moves, swaps and drops into events
 * for other code. Before changing any contents, each move or swap is first checked by
 * SlotLogic.CanMoveSwapSlot. MoveSlot and SwapSlots then choose an event by whether a craft slot
 * is involved, and only then alter the slots through SlotLogic. The lookup helpers find a slot
 * that can take items, preferring a partial stack of the same artikul over an empty slot.
 */
using System;
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Models;
using UnityEngine;

namespace TelnoFen.MagicCraft.Managers
{
    /// <summary>
    /// Carries a move between two ordinary slots by slot name, with the artikul and the number of
    /// items moved.
    /// </summary>
    public class SlotMoveArgs : EventArgs
    {
        public SlotMoveArgs(string slotFrom, string slotTo, UInt16 artikul, int count)
        {
            SlotFrom = slotFrom;
            SlotTo = slotTo;
            Artikul = artikul;
            Count = count;
        }

        public string SlotFrom { get; private set; }
        public string SlotTo { get; private set; }
        public UInt16 Artikul { get; private set; }
        public int Count { get; private set; }
    }

    public class SlotSwapArgs : EventArgs
    {
        public SlotSwapArgs(string slotFrom, string slotTo)
        {
            SlotFrom = slotFrom;
            SlotTo = slotTo;
        }

        public string SlotFrom { get; private set; }
        public string SlotTo { get; private set; }
    }

    /// <summary>
    /// Names the ordinary slot on the other side of a craft transfer and the building whose
    /// crafting view is open.
    /// </summary>
    public class CraftSlotAddRemoveArgs : EventArgs
    {
        public CraftSlotAddRemoveArgs(string slot, UInt16 articul, int count, string buildingRef)
        {
            Slot = slot;
            Artikul = articul;
            Count = count;
            BuildingRef = buildingRef;
        }

        public string Slot { get; private set; }
        public UInt16 Artikul { get; private set; }
        public int Count { get; private set; }
        public string BuildingRef { get; private set; }
    }

    public class UpdatePlayerPanelSlotArgs : EventArgs
    {
        public UpdatePlayerPanelSlotArgs(SlotModel slot)
        {
            Slot = slot;
        }

        public SlotModel Slot { get; private set; }
    }

    public class SlotManager : Singleton
    {
        /// <summary>
        /// Maps a slot code such as SlotModel.PANEL to its slots in index order;
        /// SlotLogic.InitSlots fills it when data loads.
        /// </summary>
        public readonly Dictionary<char, List<SlotModel>> slots = new Dictionary<char, List<SlotModel>>();
        /// <summary>
        /// Obtained with TryGet and so may be missing. Any move or swap that touches a
        /// CraftSlotModel needs it and its currentMediator.
        /// </summary>
        private CraftManager craftManager_;

        public Vector3 playerSpawnPosition;
        public Vector3 playerSpawnRotation;
        public bool isAdmin;
        public List<LootItem> loot;

        public SlotModel SelectedSlot { get; private set; }

        public event EventHandler<SlotSwapArgs> SlotContentsSwapped;
        public event EventHandler<SlotMoveArgs> SlotContentsMoved;

        public event EventHandler<CraftSlotAddRemoveArgs> CraftSlotAdded;
        public event EventHandler<CraftSlotAddRemoveArgs> CraftSlotDeleted;
        public event EventHandler<DropItemToLootArgs> OnDropItemToLoot;
        public event EventHandler<MessageEventArguments> ActiveSlotChanged;
        public event EventHandler<UpdatePlayerPanelSlotArgs> OnUpdatePlayerPanelSlot;
        public event EventHandler<EventArgs> OnPanelUpdated;

        public override void OnDataLoaded()
        {
            SingletonManager.TryGet(out craftManager_);

            SlotLogic.InitSlots(slots, false, true);
            // Relies on InitSlots having created the panel list. An existing selection is kept
            // when data loads again.
            if (SelectedSlot == null) SelectedSlot = slots[SlotModel.PANEL][0];
            UpdatePlayerPanel();
        }
        
        public void UpdatePlayerPanel()
        {
            OnPanelUpdated?.Invoke(this, new EventArgs());
        }

        public void UpdatePlayerPanelSlot(SlotModel slot)
        {
            // Only slots whose name starts with the panel code raise the event, so the name must
            // not be empty.
            if(slot.name[0] == SlotModel.PANEL)
                OnUpdatePlayerPanelSlot?.Invoke(this, new UpdatePlayerPanelSlotArgs(slot));
        }

        public void SelectSlot(SlotModel slot)
        {
            // The selection changes even when nobody listens. A non-empty slot whose artikul has
            // no content entry raises no event.
            SelectedSlot = slot;

            if (ActiveSlotChanged != null)
            {
                if (slot.IsEmpty)
                {
                    ActiveSlotChanged(this, new MessageEventArguments(String.Empty));
                }
                else if(ContentMap.Artikuls.TryGetValue(slot.artikul, out var artikulsEntry))
                {
                    ActiveSlotChanged(this, new MessageEventArguments(artikulsEntry.title));
                }
            }
        }

        public void DropSlotToLoot(SlotModel slot, bool isCraftSlot)
        {
            if (isCraftSlot)
            {
                craftManager_.DropCraftItemToLoot(slot.artikul, slot.count);
            }
            else
            {
                // The slot name is passed along so that listeners know where the dropped items
                // came from.
                OnDropItemToLoot?.Invoke(this, new DropItemToLootArgs(slot.artikul, slot.count, default, slot.name, true));
            }

            // Cleared in place after the event args have copied the artikul and count, so
            // listeners still get the dropped values.
            slot.artikul = 0;
            slot.count = 0;
        }

        public void MoveSlotContents(SlotModel slotA, SlotModel slotB, int count)
        {
            // moveCount comes from the check and can differ from the requested count. Any result
            // other than None, Swap included, leaves both slots unchanged.
            if (SlotLogic.CanMoveSwapSlot(slotA, slotB, count, out var moveCount) == MoveSwapError.None)
            {
                MoveSlot(slotA, slotB, moveCount);
            }
        }

        public void SwapSlotsContents(SlotModel slotA, SlotModel slotB)
        {
            // Tries to move the whole stack first, and swaps only when the check answers Swap. Any
            // other error changes nothing.
            var moveSwapError = SlotLogic.CanMoveSwapSlot(slotA, slotB, slotA.count, out var moveCount);
            if (moveSwapError == MoveSwapError.None)
            {
                MoveSlot(slotA, slotB, moveCount);
            }

            if (moveSwapError == MoveSwapError.Swap)
            {
                SwapSlots(slotA, slotB);
            }
        }

        private void MoveSlot(SlotModel slotA, SlotModel slotB, int count)
        {
            Log.Info("Move {0} items from slot {1} with item {2}({3}) to slot {4} with item {5}({6})", count, slotA.name, slotA.artikul, slotA.count, slotB.name, slotB.artikul, slotB.count);

            // Events are raised before SlotLogic.MoveSlots, so they carry slotA's artikul as it
            // was before the move. A move between two craft slots raises no event but still moves
            // the items.
            if (!(slotA is CraftSlotModel) && !(slotB is CraftSlotModel))
            {
                SlotContentsMoved?.Invoke(this, new SlotMoveArgs(slotA.name, slotB.name, slotA.artikul, count));
            }
            else if (slotA is CraftSlotModel && !(slotB is CraftSlotModel)) 
            {
                // Taking items out of a craft slot is reported under the destination slot's name.
                CraftSlotDeleted?.Invoke(this, new CraftSlotAddRemoveArgs(slotB.name, slotA.artikul, count, craftManager_.currentMediator.BuildingRef));
            }
            else if (!(slotA is CraftSlotModel) && slotB is CraftSlotModel)
            {
                // Putting items into a craft slot is reported under the source slot's name.
                CraftSlotAdded?.Invoke(this, new CraftSlotAddRemoveArgs(slotA.name, slotA.artikul, count, craftManager_.currentMediator.BuildingRef));
            }

            SlotLogic.MoveSlots(slotA, slotB, count);
        }

        private void SwapSlots(SlotModel slotA, SlotModel slotB)
        {
            Log.Info("Swap from slot {0} with item {1}({2}) to slot {3} with item {4}({5})", slotA.name, slotA.artikul, slotA.count, slotB.name, slotB.artikul, slotB.count);

            if (!(slotA is CraftSlotModel) && !(slotB is CraftSlotModel))
            {
                SlotContentsSwapped?.Invoke(this, new SlotSwapArgs(slotA.name, slotB.name));
            }
            else if (slotA is CraftSlotModel && !(slotB is CraftSlotModel))
            {
                // Both events name the ordinary slot. For a craft slot holding X(3) and backpack
                // slot b holding Y(5), this raises Added(b, Y, 5) for what enters the craft grid
                // and Deleted(b, X, 3) for what leaves it.
                CraftSlotAdded?.Invoke(this, new CraftSlotAddRemoveArgs(slotB.name, slotB.artikul, slotB.count, craftManager_.currentMediator.BuildingRef));
                CraftSlotDeleted?.Invoke(this, new CraftSlotAddRemoveArgs(slotB.name, slotA.artikul, slotA.count, craftManager_.currentMediator.BuildingRef));
            }
            else if (!(slotA is CraftSlotModel) && slotB is CraftSlotModel)
            {
                CraftSlotAdded?.Invoke(this, new CraftSlotAddRemoveArgs(slotA.name, slotA.artikul, slotA.count, craftManager_.currentMediator.BuildingRef));
                CraftSlotDeleted?.Invoke(this, new CraftSlotAddRemoveArgs(slotA.name, slotB.artikul, slotB.count, craftManager_.currentMediator.BuildingRef));
            }

            SlotLogic.SwapSlots(slotA, slotB);
        }

        internal bool GetFirstNotEmptySlot(char slotCode, ushort artikul, out SlotModel slot)
        {
            // Returns the first slot in list order that holds this artikul with a positive count.
            foreach (var candidate in slots[slotCode])
            {
                if (candidate.artikul == artikul && candidate.count > 0)
                {
                    slot = candidate;
                    return true;
                }
            }

            slot = null;
            return false;
        }

        internal bool HasAvalibleSlot(char slotCode1, char slotCode2, ushort artikul, int count)
        {
            // The first code is searched fully before the second, so the first code's slots always
            // win.
            return GetFirstAvalibleSlot(slotCode1, artikul, count, out _) || GetFirstAvalibleSlot(slotCode2, artikul, count, out _);
        }

        internal bool GetFirstAvalibleSlot(char slotCode1, char slotCode2, ushort artikul, int count, out SlotModel slot)
        {
            // When the first search fails, the second call overwrites slot, which ends as null if
            // both fail.
            return GetFirstAvalibleSlot(slotCode1, artikul, count, out slot) || GetFirstAvalibleSlot(slotCode2, artikul, count, out slot);
        }

        private bool GetFirstAvalibleSlot(char slotCode, ushort artikul, int count, out SlotModel slot)
        {
            // The content indexer throws for an artikul with no entry.
            int stack_size = ContentMap.Artikuls[artikul].stack_size;

            // A count larger than one stack can never fit in a single slot, so the search stops
            // here.
            if (count > stack_size)
            {
                slot = null;
                return false;
            }

            foreach (var candidate in slots[slotCode])
            {
                // The first pass fills an existing stack. With a stack size of 64, a slot holding
                // 60 takes 4 more (64) but not 5 (65).
                if (candidate.artikul == artikul)
                {
                    int remainderCount = candidate.count + count;
                    if (remainderCount <= stack_size)
                    {
                        slot = candidate;
                        return true;
                    }      
                }
            }

            // Only when no stack has room does the second pass take the first empty slot, one with
            // artikul 0.
            foreach (var candidate in slots[slotCode])
            {
                if (candidate.artikul == 0)
                {
                    slot = candidate;
                    return true;
                }
            }

            slot = null;
            return false;
        }
    }
}
