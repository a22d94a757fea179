using System;

namespace TelnoFen.Infrastructure.FileSystem
{
    /// <summary>
    /// Типы файлов
    /// </summary>
    [Flags]
    public enum FileType
    {
        /// <summary>
        /// Двоичный файл.
        /// </summary>
        Bytes = 1,
        
        /// <summary>
        /// Текстура.
        /// </summary>
        Texture = 2,
        
        /// <summary>
        /// Объект AMF.
        /// </summary>
        AmfObject = 4,

        /// <summary>
        /// Несжатый пакет контента.
        /// </summary>
		UncompressedBundle = 8,

        /// <summary>
        /// Пакет контента.
        /// </summary>
        Bundle = 16,
        
        /// <summary>
        /// Текстовый файл.
        /// </summary>
        Text = 32,

        /// <summary>
        /// Массив AMF.
        /// </summary>
        AmfArray = 64,

        /// <summary>
        /// Любой пакет контента, сжатый или несжатый.
        /// </summary>
        IsBundle = Bundle | UncompressedBundle
    }
}
