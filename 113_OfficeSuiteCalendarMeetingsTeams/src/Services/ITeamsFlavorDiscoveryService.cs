namespace OfficeSuite.Calendar.Meetings.Teams.Services
{
    using OfficeSuite.Calendar.Meetings.Teams.Discovery;

    /// <summary>
    /// Teams flavor discovery service
    /// </summary>
    public interface ITeamsFlavorDiscoveryService
    {
        /// <summary>
        /// Performs the Teams flavor discovery process
        /// </summary>
        /// <returns>Returns <see cref="TeamsFlavor"/></returns>
        TeamsFlavor DiscoverTeamsFlavor();

        /// <summary>
        /// Gets Teams' root location
        /// </summary>
        /// <param name="teamsFlavor">Teams flavor value <see cref="TeamsFlavor"/></param>
        /// <returns>Teams' root location</returns>
        string GetTeamsRootLocation(TeamsFlavor teamsFlavor);
    }
}
