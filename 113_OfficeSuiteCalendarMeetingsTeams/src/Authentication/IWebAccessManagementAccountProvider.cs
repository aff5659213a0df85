/*
 * Wraps a Windows WebAccountProvider, exposing the underlying provider through Parent.
 */
using Windows.Security.Credentials;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    public interface IWebAccessManagementAccountProvider
    {
        WebAccountProvider Parent { get; }
    }
}
