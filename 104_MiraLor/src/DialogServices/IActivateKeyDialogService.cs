/*
 * Opens the activate-with-key dialog with dialog parameters supplied by the caller.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices
{
    public interface IActivateKeyDialogService
    {
        void ShowActivateWithKeyDialog(IDialogParameters parameters);
    }
}
