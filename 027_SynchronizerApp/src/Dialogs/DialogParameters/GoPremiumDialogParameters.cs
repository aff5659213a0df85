/*
 * Passes a user object and an origin string, both stored unchanged, into an upgrade dialog.
 */
using QuareFen.Framework.Wpf.DialogService;

using Synchronizer.Drive;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class GoPremiumDialogParameters : IDialogParameters
    {
        public GoPremiumDialogParameters(MSUser user, string clickedBy)
        {
            User = user;
            ClickedBy = clickedBy;
        }

        public MSUser User { get; }

        public string ClickedBy { get; }
    }
}
