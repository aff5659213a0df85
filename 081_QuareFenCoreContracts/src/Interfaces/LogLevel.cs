namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// Ordered by severity from Debug (1) to Error (4); there is no zero member, so a default
    /// LogLevel matches no named level.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Debug - very low-level diagnostic/debug info
        /// </summary>
        Debug = 1,
        /// <summary>
        /// Info - informational message
        /// </summary>
        Info = 2,
        /// <summary>
        /// Warn - warning message
        /// </summary>
        Warning = 3,
        /// <summary>
        /// Error - error message
        /// </summary>
        Error = 4
    }
}
