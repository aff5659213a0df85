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

        Error
    }
}
