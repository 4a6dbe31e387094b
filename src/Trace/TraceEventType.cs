namespace QUADATO.Harness.Common.Trace
{
    /// <summary>
    ///     Дает оценку типу информативного сообшения
    /// </summary>
    public enum TraceEventType
    {
        /// <summary>
        ///     Произошла критическая ошибка при работе программы
        /// </summary>
        Critical = 0x0001,

        /// <summary>
        ///     Сообщение уровня Error
        /// </summary>
        /// <remarks>
        ///     Сообшение свидетельствует о локальной ошибке, которая не препятствует работе всей программы
        /// </remarks>
        Error = Critical << 1,

        /// <summary>
        ///     Сообщение уровня Warning
        /// </summary>
        /// <remarks>
        ///     Сообшение указывает, что возникло исключительное состояние, которое не обязательно является ошибкой
        /// </remarks>
        Warning = Critical << 2,

        /// <summary>
        ///     Информационное сообщение
        /// </summary>
        Information = Critical << 3,

        /// <summary>
        ///     Трассировка
        /// </summary>
        /// <remarks>
        ///     Сообщения, которые могут увеличить напрасно время работы программы
        /// </remarks>
        Verbose = Critical << 4
    }
}
