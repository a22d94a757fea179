/*
 * Event data for a loot event: its type, loot item and position.
 */
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
	public class LootEventArgs : EventArgs
	{
		public LootEventType type;

		public LootItem loot;
		public Vector3 itemPosition;

		public LootEventArgs(LootEventType type)
		{
			this.type = type;
		}

	}
}
