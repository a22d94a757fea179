/*
 * An item leaving a slot or the craft grid for the world as loot. A drop from the player lands in
 * front of the camera; other drops use Position.
 */
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft.Managers
{
	public class DropItemToLootArgs : EventArgs
	{
		public DropItemToLootArgs(ushort articulId, int count, Vector3 position, string fromRef, bool isDropFromPlayer, bool isDropFromCraft = false)
		{
			ArticulId = articulId;
			Count = count;
			Position = position;
			FromRef = fromRef;
			IsDropFromPlayer = isDropFromPlayer;
			IsDropFromCraft = isDropFromCraft;
		}

		public ushort ArticulId { get; private set; }
		public int Count { get; private set; }
		public Vector3 Position { get; private set; }
		public string FromRef { get; private set; }
		public bool IsDropFromPlayer { get; private set; }
		public bool IsDropFromCraft { get; private set; }
	}
}
