/*
 * Contract for obtaining an OAuth access token as a string.
 */
namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IOAuthAccessTokenProvider
    {
        string GetAccessToken();
    }
}
