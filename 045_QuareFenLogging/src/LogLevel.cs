namespace QuareFen.Logging
{
    /// <summary>
    /// Values rise with severity from zero, so numeric comparison orders them from least to most
    /// severe.
    /// </summary>
    public enum LogLevel
    {
        DebugInfo,
        Info,

        /// <summary>
        /// The names that the log's setup (MSLog) gives the two lower levels.
        /// </summary>
        Debug = DebugInfo,
        Release = Info,

        Error
    }
}
