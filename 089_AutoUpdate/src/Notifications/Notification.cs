using System.Threading.Tasks;
using MiraLor.Utils;

namespace AutoUpdate.Notifications
{
    /// <summary>
    /// A notification the updater shows (a toast, or a tray balloon before Windows 10); activating it opens its
    /// action link.
    /// </summary>
    public abstract class Notification
    {
        internal abstract void Show();

        internal abstract void Hide();

        /// <summary>
        /// Opens the action link in the default browser; a signed-in user's link carries the account's exchange
        /// code, so the web page opens signed in. A notification without a link opens nothing.
        /// </summary>
        protected static async Task ExecuteAction(string actionUrl, bool isUserLogged)
        {
            if (string.IsNullOrWhiteSpace(actionUrl))
            {
                return;
            }

            string url = isUserLogged ? await UrlAccountToken.AddAccountToken(actionUrl) : actionUrl;
            UriUtils.OpenSafe(url);
        }
    }
}
