namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    using System.Text;
    using OfficeSuite.Calendar.Meetings.Teams.Settings;

    /// <summary>
    /// Reads the saved sign-in context from the Windows credential store, under the name that the
    /// settings give as the Teams auth key.
    /// </summary>
    internal sealed class TeamsSecretReader(ICredentialsManager credentialsManager, IAppSettings appSettings) : ITeamsSecretReader
    {
        public string GetAdalAuthContext()
        {
            var blob = credentialsManager.ReadCredential(appSettings.TeamsAuthKeyLogString).CredentialBlob;
            return blob == null ? string.Empty : Encoding.Unicode.GetString(blob);
        }
    }
}
