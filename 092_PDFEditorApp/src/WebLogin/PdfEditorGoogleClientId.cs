using MiraLor.Controls.Dialogs.Login.WebLogin;

namespace PDFEditorApp.WebLogin
{
    /// <summary>
    /// The editor's Google client id for signing in with Google, a fixed value as the suite's.
    /// </summary>
    public class PdfEditorGoogleClientId : IGoogleClientId
    {
        // This is the Google client id for the PDF editor only
        private const string PdfEditorGoogleClientIdValue = "YOUR_GOOGLE_CLIENT_ID";

        public string Get()
        {
            return PdfEditorGoogleClientIdValue;
        }
    }
}
