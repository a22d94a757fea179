/*
 * Works out how long digging a voxel takes with a given item, using voxel durability, instrument
 * damage and voxel settings read once at construction. In a PrivateIsland game state every dig
 * takes FixedTime.
 */
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class InstrumentInteraction
	{
		#region Fields
		public bool FixedTimeEnabled;

		public float FixedTime;
		public float DurabilityTimeSpan;
		public float HandDPS;
		public float MinimumTime;
		#endregion

		#region Constructor
		public InstrumentInteraction()
		{
			DurabilityTimeSpan = ContentMap.VoxelSettings.DurabilityTimeSpan;
			FixedTime = ContentMap.VoxelSettings.FixedTime;
			MinimumTime = ContentMap.VoxelSettings.MinimumTime;
			HandDPS = ContentMap.VoxelSettings.defaultDamage;
			GameState gameState;
			SingletonManager.Get(out gameState);
			FixedTimeEnabled = false;
			if (gameState.type==GameStateType.PrivateIsland)
			{
				FixedTimeEnabled = true;
			}	
		}
		#endregion

		#region Methods
		/// <summary>
		/// The result is max(durability / damage * DurabilityTimeSpan, MinimumTime). Unknown voxels
		/// get FixedTime, and an unknown item or one with no instrument uses HandDPS as the damage.
		/// For example, durability 10, damage 5, span 0.5 and minimum 0.2 give 10 / 5 * 0.5 = 1.0.
		/// </summary>
		public float GetDigTime(int voxelID, int articulID)
		{
			var digTime = FixedTime;
			if (FixedTimeEnabled)
			{  
				return digTime;
			}
			VoxelsEntries voxel;
			if (!ContentMap.Voxels.TryGetValue(voxelID, out voxel))
			{
				return digTime;
			}
			float durability = voxel.durability;
			ArtikulsEntries articul;
			if (!ContentMap.Artikuls.TryGetValue(articulID, out articul))
			{
				durability /= HandDPS;
				digTime = Mathf.Max(durability * DurabilityTimeSpan, MinimumTime);
				return digTime;
			}
			InstrumentsEntries instrument;
			if (!ContentMap.Instruments.TryGetValue(articul.instrument_id, out instrument))
			{
				durability /= HandDPS;
				digTime = Mathf.Max(durability * DurabilityTimeSpan, MinimumTime);
				return digTime;
			}
			var damage = instrument.damage_common;
			// When the durability types match, the instrument's full damage is used; otherwise
			// damage_common is used.
			if (voxel.durability_type_id == instrument.durability_type_id)
			{
				damage = instrument.damage;
			}
			durability /= damage;
			digTime = Mathf.Max(durability * DurabilityTimeSpan, MinimumTime);
			return digTime;
		}
		#endregion
	}
}
