/// <summary>
/// Определяет возможные слои.
/// </summary>
public enum UnityLayers
{
    /// <summary>
    /// Values are layer indices; UnityLayerFlags shifts 1 by them, so they must stay within 0 to
    /// 31.
    /// </summary>
    Default = 0,
	TransparentFX = 1,
    Ignore_Raycast = 2,
    Water = 4,
    UI = 5,
    VoxelEnviroment = 8,
    HandEnviroment = 9,
}
