/*
 * Contract for reading a stored credential by service name, generic type by default.
 */
using static OfficeSuite.Calendar.Meetings.Teams.Authentication.CredentialManager;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    internal interface ICredentialsManager
    {
        Credential ReadCredential(string serviceName, CredType type = CredType.Generic);
    }
}
