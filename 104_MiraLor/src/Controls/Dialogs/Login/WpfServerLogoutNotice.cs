/*
 * Shows server logout notices through the dialogs service. Server errors become an error message,
 * and sign-in prompts open the login dialog tagged "Account". Both methods return an already
 * completed task and ignore the cancellation token, so the work happens before they return.
 */
namespace MiraLor.Controls.Dialogs.Login;

using System.Threading;
using System.Threading.Tasks;
using QuareFen.Account.Session;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Localization;
using OfficeSuite.BrivoVia.Data;
using ErrorCode = OfficeSuite.BrivoVia.Data.ApiErrorCode;
using SharedStrings = QuareFen.Localization.Resources.SharedStrings;

public class WpfServerLogoutNotice : IServerLogoutNotice
{
    private readonly IDialogsService dialogsService;

    public WpfServerLogoutNotice(IDialogsService dialogsService)
    {
        this.dialogsService = dialogsService;
    }

    public Task ShowServerErrorAsync(ErrorCode code, CancellationToken cancellationToken)
    {
        // A wrong old password (passwordDoesNotMatch) gets a shared localized string; every other code falls back to its
        // own description.
        string message = code switch
        {
            ErrorCode.passwordDoesNotMatch => SharedStrings.InvalidOldPasswordError,
            _ => code.GetErrorDescription()
        };
        // The title is the same shared string for every code; only the message varies.
        dialogsService.ShowErrorMessage(message, SharedStrings.ErrorTitle);
        return Task.CompletedTask;
    }

    public Task PromptSignInAsync(CancellationToken cancellationToken)
    {
        // The "Account" tag differs from the "LogInAgain" tag used by the log-in-again view model.
        var parameters = new LoginDialogParameters("Account");
        dialogsService.ShowLoginDialog(parameters);
        return Task.CompletedTask;
    }
}
