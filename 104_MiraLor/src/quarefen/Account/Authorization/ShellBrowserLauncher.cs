using MiraLor.Utils;

namespace QuareFen.Account.Authorization
{
    /// <summary>
    /// Opens the sign-in flows' pages in the user's browser.
    /// </summary>
    public interface IBrowserLauncher
    {
        void Launch(string url);
    }

    /// <summary>
    /// Hands the page to the shell, which opens it in the default browser.
    /// </summary>
    public class ShellBrowserLauncher : IBrowserLauncher
    {
        public void Launch(string url)
        {
            UriUtils.OpenSafe(url);
        }
    }
}
