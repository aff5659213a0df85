namespace OfficeSuite.Calendar.Meetings.Teams.Discovery
{
    /// <summary>
    /// Encapsulates the enum values describing the version of the Teams client
    /// </summary>
    public enum TeamsClientVersion
    {
        /// <summary>
        /// Version T1: Universal cross-platform client supporting Windows, MacOS, Linux for x86-64, x86-32, ARM, ARM-64 architectures
        /// </summary>
        T1,

        /// <summary>
        /// Version T2: Multiplatform native UI architecture
        /// </summary>
        T21,
    }
}
