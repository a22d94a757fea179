/// <summary>
/// Перечисление префабов внутри PrefabHolders.NGuiAuthPrefabHolder.
/// </summary>
public enum PrefabNamesNGUI
{
    /// <summary>
    /// Implicit values start at 0 and follow declaration order, so UIAuthConstructorPanel is 0,
    /// UIWindow is 2 and SplashScreen is 35. Adding a member anywhere but the end shifts every
    /// later number.
    /// </summary>
    UIAuthConstructorPanel,     // Панель для создания мира.
    UIAuthCreateCharacterPanel, // Панель для подключения к игре.
    UIWindow,                   // Модель окна.
    UICraftSlot,                // Модель слота для рецепта (фор-юи).
    UIGrid,                     // Модель листа.
    UIBackpackSubwindow,        // Модель подокна рюкзака.
    UIInventorySlot,            // Модель слота инвентаря (фор-юи).
    UIStorageWindow,            // Модель окна хранения.
    UICraftSubwindow,           // Модель подокна крафта.
    UIPlayerPanelSlot,          // Модель слота для панели игрока.
    UIPlayerPanel,              // Модель панели игрока.
    UISelectIslandWindow,       // Модель окна выбора острова при регистрации.
    UISelectIslandButton,       // Модель кнопки выбора острова при регистрации.
    /// <summary>
    /// UIDialogWindow is 13 and UIProgressBar is 14, counted from the first member.
    /// </summary>
    UIDialogWindow,             // Модель окна диалогов.
    UIProgressBar,              // Модель полоски прогресса.
    CrossHair,                  // Модель крестика.
    UINicknameText,             // Модель текста ников.
    UIMenuButton,               // Модель кнопки меню.
    UIInventoryButton,          // Модель кнопки рюкзака.
    UIDebugPanel,               // Модель дебаг панели.
    UIPopUpMessageBox,          // Модель окна внутриигровых сообщений.
    UICraftWindow,              // Модель окна крафта.
    UIInventoryWindow,          // Модель окна инвентаря.
    UIRecipeLibraryWindow,      // Модель окна библиотеки рецептов.
    UIRecipeLibraryButton,      // Модель окна кнопки библиотеки рецептов.
    UIRecipeLibrarySlot,        // Модель слота для библиотеки рецептов.
    UINotAvailableSubwindow,    // Модель окна показывающего версию игры.
    UITarget,                   // Модель цели крестика.
    UIRateMeWindow,             // Модель окна оценки.
    UILeftController,           // Модель левого контроллера (фор-юи).
    UIHomeButtonGreen,          // Модель кнопки переход на домашний остров.
    UIButton,                   // Модель кнопки обычной.
    UIWindowWithList,           // Модель окна с панелькой для регистрации.
    /// <summary>
    /// UIWideButtonGreen (33) and UIWideButtonYellow (34) share a comment but are separate entries
    /// with separate numbers.
    /// </summary>
    UIWideButtonGreen,          // Модель кнопки с широким размером.
    UIWideButtonYellow,         // Модель кнопки с широким размером.
    /// <summary>
    /// Not the same member as PrefabHolders.SplashScreen: the two enums are distinct types, and
    /// this value is 35 while that one is 7.
    /// </summary>
    SplashScreen                // Сплеш-скрин для NGUI.
}
