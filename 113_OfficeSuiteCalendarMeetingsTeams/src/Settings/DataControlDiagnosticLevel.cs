namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Data control diagnostics level.
    /// </summary>
    public enum DataControlDiagnosticLevel
    {
        /// <summary>
        /// Not set
        /// </summary>
        Unset,

        /// <summary>
        /// Basic
        /// </summary>
        Basic,

        /// <summary>
        /// Full
        /// </summary>
        Full,

        /// <summary>
        /// Zero
        /// </summary>
        Zero,
    }
}
