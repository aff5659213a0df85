/*
 * Holds where Teams is installed and which flavor it is. TeamsFlavor reads Unknown until a caller
 * sets it.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using OfficeSuite.Calendar.Meetings.Teams.Discovery;
    using OfficeSuite.Calendar.Meetings.Teams.Interfaces;

    internal class TeamsState : ITeamsState
    {
        public string TeamsRootLocation { get; set; }

        public TeamsFlavor TeamsFlavor { get; set; } = TeamsFlavor.Unknown;
    }
}
