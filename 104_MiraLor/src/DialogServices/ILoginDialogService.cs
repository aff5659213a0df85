/*
 * Login dialog service that extends ILoginAgainDialogService, so implementers also provide
 * ShowLogInAgainDialog.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices
{
    public interface ILoginDialogService : ILoginAgainDialogService
    {
        void ShowLoginDialog(IDialogParameters parameters);
    }
}
