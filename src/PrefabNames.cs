/// <summary>
/// Перечисление всех префабов меньше размера 128.
/// </summary>
public enum PrefabNames
{
    /// <summary>
    /// Values are explicit and contiguous from 0 to 7, so a new name needs its own unused number.
    /// </summary>
    RigidBodyActor = 0,     // Актер.
    PlayerFrame = 1,        // Объект кадра игрока.
    FPSController = 2,      // Контроллер FPS.
    DefaultSkinSelector = 3,// Скин игрока по-умолчанию.
    SceneLight = 4,         // Холдер источников света для сцены.
    VoxelMaterialHolder = 5,// Холдер основного материала вокселеей.
    DefaultCamera = 6,      // Камера для меню.
    UIRoot = 7
}
