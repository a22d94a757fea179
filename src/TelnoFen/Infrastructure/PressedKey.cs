using UnityEngine;

namespace TelnoFen.Infrastructure
{
    /// <summary>
    /// Обработчик нажатых кнопок.
    /// </summary>
    public static class PressedKey
    {
        #region Поля         
        /// <summary>
        /// Нажата клавиша Alt.
        /// </summary>
        public static bool Alt;

        /// <summary>
        /// Нажата клавиша Ctrl.
        /// </summary>
        public static bool Ctrl;

        /// <summary>
        /// Нажата клавиша Shift.
        /// </summary>
        public static bool Shift;

        /// <summary>
        /// Нажата клавиша Space.
        /// </summary>
        public static bool Space;

        /// <summary>
        /// Нажата клавиша с цифрами, в виде кода + 48.
        /// </summary>
        internal static int? Alpha;
        #endregion
    }
}
