namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    using System.Net.Http;
    using System.Threading.Tasks;
    using OfficeSuite.Calendar.Meetings.Teams.Settings;

    /// <summary>
    /// Adds the Teams user's access token to requests.
    /// </summary>
    internal interface IAuthenticator
    {
        Task AddAuthorization(HttpClient client);

        Task AddAuthorization(HttpClient client, IUserAccountData teamsUserData, string resourceUri);

        Task<string> GetAccessToken(string oid, string resourceUri);
    }
}
