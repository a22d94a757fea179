/*
 * Game state whose OnDataLoaded override has an empty body.
 */
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.VoxelEngine;
using UnityEngine;

public class VoxelGeneratorGameState : GameState
{
	public VoxelGeneratorGameState() : base()
	{
	}

	public override void OnDataLoaded()
	{
		
	}
}
