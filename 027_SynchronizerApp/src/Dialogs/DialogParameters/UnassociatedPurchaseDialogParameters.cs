/*
 * Dialog parameters holding one user string, set once in the constructor and read-only afterwards.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class UnassociatedPurchaseDialogParameters : IDialogParameters
    {
        public UnassociatedPurchaseDialogParameters(string user)
        {
            User = user;
        }
        public string User { get; }
    }
}
