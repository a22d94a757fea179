/*
 * Keeps a player's inventory slots, grouped by a char key into lists of SlotModel, and applies
 * moves, swaps, additions and removals to them. Every public method first resolves slot codes
 * through SlotLogic.GetSlotByCode and returns false when a code resolves to nothing. The actual
 * rules live in SlotLogic, which this class calls in a set order. The dictionary reference is
 * readonly, but its lists and slots are changed in place by those calls.
 */
using System.Collections.Generic;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Models;
using Interlace.Amf;
using UnityEngine;

namespace TelnoFen.MagicCraft.Data
{
    public class PlayerSlotsData
    {
        /// <summary>
        /// Assigned once at construction; the constructor fills it through SlotLogic.InitSlots
        /// before the AMF data is copied in.
        /// </summary>
        public readonly Dictionary<char, List<SlotModel>> slots = new Dictionary<char, List<SlotModel>>();

        /// <summary>
        /// Инициализация слотов персонажа
        /// </summary>
        /// <param name="playerAmf"></param>
        public PlayerSlotsData(AmfObject playerAmf)
        {
            // InitSlots runs first so that the lists exist when FillPlayerSlots copies the AMF
            // slot entries into the same dictionary.
            SlotLogic.InitSlots(slots, false, false);
            // The player object has to carry a "slots" property holding an AmfArray; any other
            // type makes this cast throw.
            var slotsObjects = (AmfArray)playerAmf.Properties["slots"];
            SlotLogic.FillPlayerSlots(slotsObjects, slots);
        }

        /// <summary>
        /// Пытается переместить или поменять слоты местами
        /// Все необходимые проверки проводятся внутри
        /// </summary>
        /// <param name="slotACode"></param>
        /// <param name="slotBCode"></param>
        /// <returns></returns>
        public bool TrySwapSlots(string slotACode, string slotBCode)
        {
            var slotA = SlotLogic.GetSlotByCode(slots, slotACode);
            var slotB = SlotLogic.GetSlotByCode(slots, slotBCode);

            if (slotA == null || slotB == null)
                return false;

            int count;
            // Asks to move the whole stack of slotA; CanMoveSwapSlot reports through count how
            // many items may actually be moved.
            var canMoveOrSwap = SlotLogic.CanMoveSwapSlot(slotA, slotB, slotA.count, out count);

            //Если обмен возможен
            if (canMoveOrSwap == MoveSwapError.None)
            {
                SlotLogic.MoveSlots(slotA, slotB, count);
                return true;
            }

            //Иначе если нельзя обмен, а только сваппинг возможен
            if (canMoveOrSwap == MoveSwapError.Swap)
            {
                // Reached only when a move is refused with the Swap answer; the two slots trade
                // their contents whole, with no count involved.
                SlotLogic.SwapSlots(slotA, slotB);
                return true;
            }

            // Any other answer from CanMoveSwapSlot leaves both slots untouched.
            return false;
        }

        /// <summary>
        /// Переместить слоты и заблокировать их до дальнейшей обработки на сервере
        /// Все необходимые проверки проводятся внутри
        /// </summary>
        /// <param name="slotACode"></param>
        /// <param name="slotBCode"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool TryMoveSlots(string slotACode, string slotBCode, int count)
        {
            var slotA = SlotLogic.GetSlotByCode(slots, slotACode);
            var slotB = SlotLogic.GetSlotByCode(slots, slotBCode);

            if (slotA == null || slotB == null)
                return false;

            int movedCount;
            // Unlike TrySwapSlots, this method has no swap fallback, so any answer other than None
            // returns false. The amount applied is movedCount from SlotLogic, which may differ
            // from the requested count.
            var canMove = SlotLogic.CanMoveSwapSlot(slotA, slotB, count, out movedCount);
            if (canMove == MoveSwapError.None)
            {
                SlotLogic.MoveSlots(slotA, slotB, movedCount);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Попытка добавить в конкретный слот
        /// </summary>
        /// <param name="slotCode"></param>
        /// <param name="artikul"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool TryAddToSlot(string slotCode, ushort artikul, int count)
        {
            var slot = SlotLogic.GetSlotByCode(slots, slotCode);
            if (slot == null)
                return false;

            // The artikul and count checks are left entirely to SlotLogic.TryAddToSlot, and its
            // result is returned as is.
            return SlotLogic.TryAddToSlot(slot, artikul, count);
        }

        /// <summary>
        /// Попытка удалить из конкретного слота, возвращает false если что-то не так
        /// </summary>
        /// <param name="slotCode"></param>
        /// <param name="artikul"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool TryRemoveFromSlot(string slotCode, ushort artikul, int count)
        {
            var slot = SlotLogic.GetSlotByCode(slots, slotCode);
            if (slot == null)
                return false;

            // As with adding, every artikul and count check happens inside
            // SlotLogic.TryRemoveFromSlot.
            return SlotLogic.TryRemoveFromSlot(slot, artikul, count);
        }
    }
}
