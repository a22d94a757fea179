/*
 * Single-bit game state flags followed by composite masks built from them.
 */
using System;

namespace TelnoFen.MagicCraft.GameStates
{
	[Flags]
	public enum GameStateType
	{
		Undefined = 1, 
		UnityServerIdle = 2, 
		UnityServer = 4, 
		Enter = 8, 
		MainMenu = 0x10, 
		OfflineSandbox = 0x20, 
		LimboIsland = 0x40, 
		PrivateIsland = 0x80, 
		CommonIsland = 0x100, 
		OtherPlayerIsland = 0x200, 
		VoxelGenerator = 0x400, 
		WindowsDebug = 0x800, 
		LoadSession = 0x1000, 
		InitSession = 0x2000, 
		StopGame = 0x4000, 
		/// <summary>
		/// Composites OR single bits, e.g. UsePlayer 928 is 0x3A0: OfflineSandbox plus private,
		/// common and other-player islands; NoData is Enter plus LoadSession.
		/// </summary>
		UseInGameMenu = 0x3B0, 
		UseVoxels = 932, 
		UseActors = 948, 
		UsePlayer = 928, 
		UseUserInterface = 0x3C0, 
		NoData = 0x1008
	}
}
