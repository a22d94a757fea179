/*
 * Inventory slot logic on SlotModel article/count pairs. InitSlots builds empty lists keyed by one
 * letter, and FillPlayerSlots then loads server AMF data into them through SetSlot. Slot codes are
 * strings such as "b12": a letter that picks the list, followed by a decimal index.
 * CanMoveSwapSlot tells the caller whether to run MoveSlots or SwapSlots and how many items to
 * move. Artikul 0 marks an empty slot in TryAddToSlot, and the mutators write it back when a count
 * runs out.
 */
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Models;
using Interlace.Amf;
using System.Collections.Generic;

namespace TelnoFen.MagicCraft.Logic
{
    public static class SlotLogic
    {
        public static void InitSlots(Dictionary<char, List<SlotModel>> slots, bool creativeMode = false, bool useStorage = true) {
            // The storage list 's' is created only when useStorage is set. Otherwise SetSlot
            // silently ignores 's' codes and GetSlotByCode returns null for them.
            char[] slotCodes = useStorage ? new char[] { SlotModel.BACKPACK, SlotModel.STORAGE, SlotModel.PANEL } : new char[] { SlotModel.BACKPACK, SlotModel.PANEL };
            for (int i = 0; i < slotCodes.Length; i++) {
                char code = slotCodes[i];
                int slotsCount = 0;
                
                switch (code) {
                    case SlotModel.BACKPACK:
                        // In creative mode the backpack gets one slot per known article, so the
                        // fill loop below never runs past the list.
                        slotsCount = creativeMode ? ContentMap.Artikuls.Count : ContentMap.ClientSettings.backpackSize;
                        break;
                    case SlotModel.STORAGE:
                        slotsCount = ContentMap.ClientSettings.storageSize;
                        break;
                    case SlotModel.PANEL:                        
                        slotsCount = creativeMode ? 12 : ContentMap.ClientSettings.panelSize;
                        break;
                }

                var slotList = new List<SlotModel>();
                // Any existing list for this code is replaced, so calling again resets those
                // slots.
                slots[code] = slotList;
                for (int j = 0; j < slotsCount; j++) {
                    var slot = new SlotModel();
                    slot.index = j;
                    // The name is the letter plus the index, e.g. 'b' and 3 give "b3". This is the
                    // form SetSlot and GetSlotByCode parse.
                    slot.name = slotCodes[i] + j.ToString();
                    slotList.Add(slot);
                }
                     
                if (creativeMode && code == SlotModel.BACKPACK) {
                    int index = 0;
                    // Fills backpack slots with 999 of each article, in the dictionary's
                    // enumeration order.
                    foreach(var entry in ContentMap.Artikuls.Values) {
                        var slot = slotList[index];
                        index++;
                        slot.artikul = (ushort)entry.id;
                        slot.count = 999;
                    }
                }   
            }
        }

        /// <summary>
        /// Each element must be an AMF object with boxed int "cnt", boxed int "artikul_id" and
        /// string "slot_id". The casts throw otherwise.
        /// </summary>
        public static void FillPlayerSlots(AmfArray slotsAmf, Dictionary<char, List<SlotModel>> slotsDic) {
            foreach (var entry in slotsAmf.DenseElements) {
                AmfObject o = (AmfObject)entry;
                int count = (int)o.Properties["cnt"];
                ushort artikulId = (ushort)(int)o.Properties["artikul_id"];
                string slotId = (string)o.Properties["slot_id"];
                SetSlot(slotsDic, slotId, artikulId, count);
            }
        }

        public static void SetSlot(Dictionary<char, List<SlotModel>> slotsDic, string slotCode, ushort artikul, int count) {
            // Example: "p4" selects list 'p' at list position 4. Position equals slot.index only
            // because InitSlots numbers slots that way. An unknown letter is ignored, but a
            // non-numeric suffix or an out-of-range index throws.
            char code = slotCode[0];
            string index = slotCode.Remove(0, 1);
            int slotIndex = int.Parse(index);
            if (slotsDic.ContainsKey(code)) {
                SlotModel slot = slotsDic[code][slotIndex];
                slot.artikul = artikul;
                slot.count = count;
            }
        }
        
        /// <summary>
        /// Returns Error for a count that is not positive, a count larger than slotA holds, or an
        /// empty slotA. An empty slotB takes the whole count. Different articles may swap only when
        /// the whole stack is dragged; otherwise the result is ErrorSwap. For the same article,
        /// newCount is capped by the room left in slotB. Example: stack_size 64, slotB 60, count 10
        /// gives 4 and Move. With slotB full, the swap rule applies instead.
        /// </summary>
        public static MoveSwapError CanMoveSwapSlot(SlotModel slotA, SlotModel slotB, int count, out int newCount) {
            bool wholeStack = slotA.count == count;
            newCount = 0;
            if (count <= 0 || count > slotA.count || slotA.IsEmpty)
                return MoveSwapError.Error;

            if (slotB.IsEmpty) {
                newCount = count;
                return MoveSwapError.Move;
            }

            if (slotA.artikul != slotB.artikul)
                return wholeStack ? MoveSwapError.Swap : MoveSwapError.ErrorSwap;

            int amountToStack = ContentMap.Artikuls[slotB.artikul].stack_size - slotB.count;
            newCount = amountToStack < count ? amountToStack : count;
            if (newCount > 0)
                return MoveSwapError.Move;

            return wholeStack ? MoveSwapError.Swap : MoveSwapError.ErrorSwap;
        }

        /// <summary>
        /// Performs no checks of its own. The count is expected to be newCount from
        /// CanMoveSwapSlot, which ensures slotB is empty or holds the same article with room.
        /// </summary>
        public static void MoveSlots(SlotModel slotA, SlotModel slotB, int count) {
            slotB.artikul = slotA.artikul;
            slotB.count += count;
            slotA.count -= count;
            // Clearing the article when the count runs out keeps emptied slots marked by artikul
            // 0.
            if (slotA.count <= 0) {
                slotA.count = 0;
                slotA.artikul = 0;
            }
        }

        public static void SwapSlots(SlotModel slotA, SlotModel slotB) {
            ushort tempA = slotA.artikul;
            int tempC = slotA.count;
            slotA.artikul = slotB.artikul;
            slotA.count = slotB.count;
            slotB.artikul = tempA;
            slotB.count = tempC;
        }

        /// <summary>
        /// Adds all or nothing. Example with stack_size 64 and 60 held: adding 4 succeeds, while
        /// adding 5 returns false and leaves the slot unchanged. An empty slot accepts any count
        /// without a stack-size check.
        /// </summary>
        public static bool TryAddToSlot(SlotModel slot, ushort artikul, int count) {
            if (slot.artikul == 0) {
                slot.artikul = artikul;
                slot.count = count;
                return true;
            }

            if (slot.artikul != artikul)
                return false;

            int amountToStack = ContentMap.Artikuls[slot.artikul].stack_size - slot.count;
            if (amountToStack >= count) {
                slot.count += count;
                return true;
            }

            return false;
        }

        public static bool TryRemoveFromSlot(SlotModel slot, ushort artikul, int count) {
            // Fails without changes on a different article or too few items. Reaching exactly zero
            // clears the article.
            if (slot.artikul != artikul || slot.count < count)
                return false;
            slot.count -= count;
            if (slot.count == 0)
                slot.artikul = 0;
            return true;
        }

        /// <summary>
        /// Collects the non-empty slots of every list, in dictionary order and then list order.
        /// </summary>
        public static SlotModel[] SlotsToArray(Dictionary<char, List<SlotModel>> dic) {
            var tempList = new List<SlotModel>();
            foreach (var entry in dic) {
                foreach (var s in entry.Value) {
                    if (!s.IsEmpty)
                        tempList.Add(s);
                }
            }

            return tempList.ToArray();
        }

        /// <summary>
        /// Unlike SetSlot, this matches on slot.index rather than list position. It returns null
        /// when the letter or the index is absent, though a non-numeric suffix still throws in
        /// int.Parse.
        /// </summary>
        public static SlotModel GetSlotByCode(Dictionary<char, List<SlotModel>> slotsDic, string slotCode) {
            char code = slotCode[0];
            string index = slotCode.Remove(0, 1);
            int slotIndex = int.Parse(index);
            List<SlotModel> slotList;
            if (slotsDic.TryGetValue(code, out slotList)) {
                foreach (var entry in slotList) {
                    if (entry.index == slotIndex) {
                        return entry;
                    }
                }
            }
            return null;
        }

        public static void UpdateDescriptionLabel(ushort artikul, UILabel descriptionLabel) {
            // Artikul 0 clears the label, while an article missing from the table leaves the
            // previous text in place.
            if (artikul == 0) {
                descriptionLabel.text = string.Empty;
                return;
            }
            ArtikulsEntries artikulEntry;
            if(ContentMap.Artikuls.TryGetValue(artikul, out artikulEntry)) {
                descriptionLabel.text = string.Format("{0}: {1}", Localisations.Get("UI_Selected"), artikulEntry.title);
            }
        }
    }
}
