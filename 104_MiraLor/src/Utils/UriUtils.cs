using System;
using System.ComponentModel;
using System.Diagnostics;

namespace MiraLor.Utils
{
    /// <summary>
    /// Opens a link in the user's default browser or handler. A failure is never thrown: it is
    /// shown through the failure display when one is given, and otherwise dropped.
    /// </summary>
    public static class UriUtils
    {
        /// <summary>
        /// Windows' error for a link whose kind has no program associated with it.
        /// </summary>
        private const int ErrorNoAssociation = 1155;

        public static void OpenSafe(string url, IUriOpenFailureDisplay failureDisplay = null)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == ErrorNoAssociation)
            {
                failureDisplay?.ShowNoDefaultBrowser();
            }
            catch (Exception ex)
            {
                failureDisplay?.ShowOpenFailed(url, ex.Message);
            }
        }
    }
}
