using System;

namespace TelnoFen.Infrastructure
{
    /// <summary>
    /// Задачка.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Событие завершения задачи.
        /// </summary>
        event EventHandler<EventArgs> Completed;

        /// <summary>
        /// Запуск выполнения задачи.
        /// </summary>
        void Start();
    }
}
