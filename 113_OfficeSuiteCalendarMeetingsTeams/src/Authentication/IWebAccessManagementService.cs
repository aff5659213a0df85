namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    using System.Threading.Tasks;

    /// <summary>
    /// Manages web respurces using WAM.
    /// </summary>
    public interface IWebAccessManagementService
    {
        /// <summary>
        /// Returns the <see cref="IWebAccessManagementAccountProvider"/> object.
        /// </summary>
        /// <param name="webAccountProviderId"> The web account provider ID.</param>
        /// <param name="authority">The authority.</param>
        /// <returns>Web Account Provider.</returns>
        Task<IWebAccessManagementAccountProvider> FindAccountProviderAsync(string webAccountProviderId, string authority);

        /// <summary>
        /// Finds account based on provider and Id.
        /// </summary>
        /// <param name="provider">The Account provider.</param>
        /// <param name="webAccountId">Web account Id.</param>
        /// <returns>Web Account.</returns>
        Task<IWebAccessManagementAccount> FindAccountAsync(IWebAccessManagementAccountProvider provider, string webAccountId);
    }
}
