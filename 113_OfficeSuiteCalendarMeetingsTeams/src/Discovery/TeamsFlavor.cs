namespace OfficeSuite.Calendar.Meetings.Teams.Discovery
{
    /// <summary>
    /// Encapsulates the enum values describing the flavor of the Teams binaries.
    /// </summary>
    public enum TeamsFlavor
    {
        /// <summary>
        /// Classic install of Teams. (Also known as T1)
        /// </summary>
        T1,

        /// <summary>
        /// MSIX store install of Teams. (Also known as T1.5)
        /// </summary>
        T1MSIX,

        /// <summary>
        /// Emblem install of Teams.
        /// </summary>
        Emblem,

        /// <summary>
        /// Teams flavor is not known yet (Settings have not been discovered)
        /// </summary>
        Unknown,
    }
}
