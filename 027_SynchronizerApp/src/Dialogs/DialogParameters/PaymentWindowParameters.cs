/*
 * Read-only parameters for a payment window: a cart address, a redirect address, user-state flags,
 * an alias and an origin string, all stored exactly as passed.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class PaymentWindowParameters : IDialogParameters
    {
        /// <summary>
        /// Seven positional arguments mix three bools and four strings, so swapping two of the same
        /// type still compiles; keep the order isPremium, userAlias, isTrialAvailable, clickedBy,
        /// isUserLoggedIn.
        /// </summary>
        public PaymentWindowParameters(string cartUrl, string redirectAddress, bool isPremium, string userAlias, bool isTrialAvailable, string clickedBy, bool isUserLoggedIn)
        {
            CartUrl = cartUrl;
            RedirectAddress = redirectAddress;
            IsPremium = isPremium;
            UserAlias = userAlias;
            IsTrialAvailable = isTrialAvailable;
            ClickedBy = clickedBy;
            IsUserLoggedIn = isUserLoggedIn;
        }

        public string CartUrl { get; }

        public string RedirectAddress { get; }

        public bool IsTrialAvailable { get; }

        public string ClickedBy { get; }

        public bool IsUserLoggedIn { get; }

        public bool IsPremium { get; }
        public string UserAlias { get; }
    }
}
