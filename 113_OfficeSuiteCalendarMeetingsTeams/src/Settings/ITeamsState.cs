namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using OfficeSuite.Calendar.Meetings.Teams.Discovery;

    /// <summary>
    /// Tracks App Settings
    /// </summary>
    internal interface ITeamsState
    {
        /// <summary>
        /// Gets the Teams flavor <see cref="TeamsFlavor"/>
        /// </summary>
        TeamsFlavor TeamsFlavor { get; }

        /// <summary>
        /// Gets the Teams Root Location
        /// </summary>
        string TeamsRootLocation { get; }
    }
}
