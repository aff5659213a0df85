namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Describes execution priorities.
    /// </summary>
    public enum ExecutionPriority
    {
        /// <summary>
        /// Background execution.
        /// </summary>
        Background,

        /// <summary>
        /// Foreground execution.
        /// </summary>
        Foreground,

        /// <summary>
        /// Immediate execution
        /// </summary>
        Immediate,

        Interactive,

        HighUI,

        Critical
    }
}
