/*
 * Turns each UnityLayers index into a one-bit mask, for example VoxelEnviroment 8 into 1 << 8 =
 * 256, so several layers combine with bitwise or.
 */
using System;

/// <summary>
/// Определяет возможные флаги слоёв.
/// </summary>
[Flags]
public enum UnityLayerFlags
{
    Default = 1 << (int)UnityLayers.Default,
	TransparentFX = 1 << (int)UnityLayers.TransparentFX,
    Ignore_Raycast = 1 << (int)UnityLayers.Ignore_Raycast,
    Water = 1 << (int)UnityLayers.Water,     
    UI = 1 << (int)UnityLayers.UI,
    VoxelEnviroment = 1 << (int)UnityLayers.VoxelEnviroment,
    HandEnviroment = 1 << (int)UnityLayers.HandEnviroment,
}
