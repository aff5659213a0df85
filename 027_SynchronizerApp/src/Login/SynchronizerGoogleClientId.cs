using MiraLor.Controls.Dialogs.Login.WebLogin;

namespace SynchronizerApp.Login
{
    /// <summary>
    /// Supplies the Google client id for this app's web login.
    /// </summary>
    internal class SynchronizerGoogleClientId : IGoogleClientId
    {
        // This is the Google client id for the SYNCHRONIZER app only
        private const string MSGoogleClientId = "YOUR_GOOGLE_CLIENT_ID";

        public string Get()
        {
            return MSGoogleClientId;
        }
    }
}
