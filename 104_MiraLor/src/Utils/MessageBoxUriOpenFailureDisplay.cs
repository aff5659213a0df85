/*
 * Reports failures to open a URI as error dialogs, formatting the localized message and showing it
 * on the application's UI thread.
 */
using System.Windows;
using QuareFen.Localization.Resources;
using MiraLor;

namespace MiraLor.Utils;

public class MessageBoxUriOpenFailureDisplay : IUriOpenFailureDisplay
{
    public void ShowNoDefaultBrowser()
    {
        Show(SharedStrings.NoDefaultBrowserSetDescription);
    }

    public void ShowOpenFailed(string url, string reason)
    {
        Show(string.Format(SharedStrings.OpenUriErrorDescription, url, reason));
    }

    private static void Show(string message)
    {
        // Invoke runs the delegate on the UI thread and blocks the calling thread until it
        // returns, so callers on background threads can use this.
        Application.Current.Dispatcher.Invoke(() =>
        {
            GaldeTix.Show(message,
                SharedStrings.ErrorTitle,
                GaldeTixButton.OK,
                GaldeTixImage.Hand);
        });
    }
}
