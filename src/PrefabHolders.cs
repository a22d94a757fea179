/// <summary>
/// Перечисление всех префаб холдеров.
/// </summary>
public enum PrefabHolders
{
    /// <summary>
    /// Members have no explicit values, so they number from 0 in declaration order, and inserting
    /// one renumbers every later holder.
    /// </summary>
    ActorsPrefabsHolder,    // Префабы просчета коллизий для актеров.
    Enviroment,             // Окружение.
    EnviromentMobile,       // Окружение для мобильных.
    NGuiAuthPrefabHolder,   // UI для аутентификации.
    NGuiBasePrefabsHolder,  // Общие префабы.
    NGuiPrefabsHolder,      // Основной UI.
    NGuiPrimitive,          // 3D объекты без света для UI.
    SplashScreen,           // Сплеш-скрин для света.

    // Other names the code uses for the environment holders (cameras).
    Cameras = Enviroment,
    Mobile = EnviromentMobile
}
