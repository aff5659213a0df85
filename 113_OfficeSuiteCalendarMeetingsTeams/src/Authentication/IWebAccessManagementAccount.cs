/*
 * Wraps a Windows WebAccount, exposing it as Parent alongside a read-only string property map.
 */
using System.Collections.Generic;
using Windows.Security.Credentials;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    public interface IWebAccessManagementAccount
    {
        IReadOnlyDictionary<string, string> Properties { get; }

        WebAccount Parent { get; }
    }
}
