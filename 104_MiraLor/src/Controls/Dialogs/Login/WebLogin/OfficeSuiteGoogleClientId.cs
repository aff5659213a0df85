namespace MiraLor.Controls.Dialogs.Login.WebLogin
{
    /// <summary>
    /// The suite's Google client id for signing in with Google, a fixed value as the synchroniser's.
    /// </summary>
    public class OfficeSuiteGoogleClientId : IGoogleClientId
    {
        // This is the Google client id for the suite's document programs only
        private const string OfficeSuiteGoogleClientIdValue = "YOUR_GOOGLE_CLIENT_ID";

        public string Get()
        {
            return OfficeSuiteGoogleClientIdValue;
        }
    }
}
