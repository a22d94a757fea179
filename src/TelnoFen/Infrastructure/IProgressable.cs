using System;

namespace TelnoFen.Infrastructure
{
    /// <summary>
    /// Интерфейс для вывода прогресса.
    /// </summary>
    public interface IProgressable
    {
        /// <summary>
        /// Событие прогресса.
        /// </summary>
        event EventHandler<ProgressEventArguments> Progressed;

        /// <summary>
        /// Событие завершения.
        /// </summary>
        event EventHandler<EventArgs> Completed;

        /// <summary>
        /// Получает значение прогресса.
        /// </summary>
        float Progress { get; }
    }
}
