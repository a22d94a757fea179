// Inventory stacks: the rules of SlotLogic as SlotManager applies them (move, merge, swap and the
// refusals), and a drag between two slot widgets as NGUI's messages drive it.
using System;
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Models;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	/// <summary>
	/// Shares the "Engine" collection with the other classes, so these tests never run alongside
	/// them.
	/// </summary>
	[Collection("Engine")]
	public class SlotTests : IDisposable
	{
		/// <summary>
		/// Item ids registered in ContentMap.Artikuls below, both with a stack size of 64.
		/// </summary>
		const ushort Stone = 1;
		const ushort Plank = 2;

		readonly SlotManager slotManager_;
		/// <summary>
		/// Each event is recorded as text, so a test can compare the whole sequence, including that
		/// none was raised.
		/// </summary>
		readonly List<string> events_ = new List<string>();

		public SlotTests()
		{
			ResetGame();
			SingletonManager.Init();

			ContentMap.Artikuls = new Dictionary<int, ArtikulsEntries>
			{
				{ Stone, new ArtikulsEntries { id = Stone, title = "Stone", stack_size = 64 } },
				{ Plank, new ArtikulsEntries { id = Plank, title = "Plank", stack_size = 64 } },
			};

			slotManager_ = SingletonManager.Add<SlotManager>();
			// Container 'b' gets four slots named b0 to b3; the event strings carry these names.
			slotManager_.slots['b'] = new List<SlotModel>();
			for (int i = 0; i < 4; i++)
				slotManager_.slots['b'].Add(new SlotModel { name = "b" + i, index = i });

			slotManager_.SlotContentsMoved += (s, e) => events_.Add($"move {e.SlotFrom} {e.SlotTo} {e.Count}");
			slotManager_.SlotContentsSwapped += (s, e) => events_.Add($"swap {e.SlotFrom} {e.SlotTo}");
		}

		public void Dispose()
		{
			ResetGame();
		}

		/// <summary>
		/// Overwrites a slot's contents. The defaults, item 0 and count 0, leave it empty.
		/// </summary>
		SlotModel Slot(int i, ushort artikul = 0, int count = 0)
		{
			var slot = slotManager_.slots['b'][i];
			slot.artikul = artikul;
			slot.count = count;
			return slot;
		}

		[Fact]
		public void PartOfAStackMovesIntoAnEmptySlot()
		{
			var from = Slot(0, Stone, 10);
			var to = Slot(1);

			// Moving 4 of 10 leaves 6 behind, and the empty target takes the source's item.
			slotManager_.MoveSlotContents(from, to, 4);

			Assert.Equal((Stone, 6), (from.artikul, from.count));
			Assert.Equal((Stone, 4), (to.artikul, to.count));
			Assert.Equal(new[] { "move b0 b1 4" }, events_);
		}

		[Fact]
		public void AStackMergesOnlyAsFarAsTheOtherStackHasRoom()
		{
			var from = Slot(0, Stone, 10);
			var to = Slot(1, Stone, 60);

			// The target has room for 64 - 60 = 4, so only 4 move and 6 stay. This is reported as
			// a move, not a swap.
			slotManager_.SwapSlotsContents(from, to);

			Assert.Equal(6, from.count);
			Assert.Equal(64, to.count);
			Assert.Equal(new[] { "move b0 b1 4" }, events_);
		}

		[Fact]
		public void AWholeStackSwapsWithAnotherItem()
		{
			var from = Slot(0, Stone, 10);
			var to = Slot(1, Plank, 3);

			slotManager_.SwapSlotsContents(from, to);

			Assert.Equal((Plank, 3), (from.artikul, from.count));
			Assert.Equal((Stone, 10), (to.artikul, to.count));
			Assert.Equal(new[] { "swap b0 b1" }, events_);
		}

		[Fact]
		public void PartOfAStackOntoAnotherItemOrMoreThanTheSlotHoldsIsRefused()
		{
			var from = Slot(0, Stone, 10);
			var to = Slot(1, Plank, 3);

			// Both moves are refused: the first puts part of a stack onto a different item, and
			// the second asks for 11 when the slot holds 10.
			slotManager_.MoveSlotContents(from, to, 4);
			slotManager_.MoveSlotContents(from, Slot(2), 11);

			Assert.Equal((Stone, 10), (from.artikul, from.count));
			Assert.Equal((Plank, 3), (to.artikul, to.count));
			Assert.True(slotManager_.slots['b'][2].IsEmpty);
			Assert.Empty(events_);
		}

		[Fact]
		public void DraggingOneSlotWidgetOntoAnotherMergesTheStacksAndRedrawsBoth()
		{
			// Registers the managers that SlotController and its widgets look up.
			SingletonManager.Add<PrefabsManager>();
			SingletonManager.Add<NGUIManager>();
			SingletonManager.Add<InputManager>();
			SingletonManager.Add<CraftManager>();
			var table = new GameObject("table").AddComponent<UITable>();
			Slot(0, Stone, 10);
			Slot(1, Stone, 60);

			new SlotController('b', table);
			var widgets = table.gameObject.GetComponentsInChildren<InventoryUISlot>();
			// Sends NGUI's drag messages in their order: start on the source, a drop on the target
			// carrying the dragged object, then the end on the source.
			widgets[0].gameObject.SendMessage("OnDragStart", null, SendMessageOptions.DontRequireReceiver);
			widgets[1].gameObject.SendMessage("OnDrop", widgets[0].gameObject, SendMessageOptions.DontRequireReceiver);
			widgets[0].gameObject.SendMessage("OnDragEnd", null, SendMessageOptions.DontRequireReceiver);

			// The drag gives the same 4-of-10 merge as the direct call, and both widgets' labels
			// show the new counts.
			Assert.Equal(new[] { "move b0 b1 4" }, events_);
			Assert.Equal("6", widgets[0].label.text);
			Assert.Equal("64", widgets[1].label.text);
		}
	}
}
