/*
 * Declares a store that saves, deletes and returns username-password pairs, each keyed by a
 * credential id.
 */
using System.Net;

namespace OfficeSuite.Credentials
{
    public interface ICredentialsStore
    {
        bool SaveCredentials(string username, string password, string credentialId);
        bool DeleteCredentials(string credentialId);
        NetworkCredential GetCredentials(string credentialId);
    }
}
