/*
 * Overrides the base view model's empty log-in action: it opens the login dialog tagged
 * "LogInAgain", then asks for this dialog to close.
 */
namespace MiraLor.Controls.Dialogs.Login;

using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;

public class LogInAgainViewModel : LogInAgainViewModelBase
{
    private readonly ILoginDialogService dialogService;

    public LogInAgainViewModel(IBrivoViaService brivoViaService, ILoginDialogService dialogService)
        : base(brivoViaService)
    {
        this.dialogService = dialogService;
    }

    protected override void LogIn()
    {
        // The close request is raised only after ShowLoginDialog returns.
        dialogService.ShowLoginDialog(new LoginDialogParameters("LogInAgain"));
        RaiseRequestClose(null);
    }
}
