/*
 * Reacts to a server error by showing its localized message in an error dialog and then attempting
 * a logout through the service. A second entry point runs the same steps and then opens the login
 * dialog so the user can sign in again.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using MiraLor.DialogServices;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using System;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.Login;

public class ServerLogoutHandler
{
    private readonly IBrivoViaService brivoViaService;
    private readonly IDialogsService dialogsService;
    private readonly ILogger logger;

    public ServerLogoutHandler(
        IBrivoViaService brivoViaService,
        IDialogsService dialogsService,
        ILogger logger)
    {
        this.brivoViaService = brivoViaService;
        this.dialogsService = dialogsService;
        this.logger = logger;
    }

    public async Task LogoutOnServerException(ServerCodeErrorException serverException)
    {
        string message = serverException.GetLocalizedErrorMessage();

        // The message is shown before the logout call starts, using the shared localized error
        // title.
        ShowErrorMessage(message);

        await brivoViaService.TryLogout();
    }

    /// <summary>
    /// Try logout and open login dialog.
    /// </summary>
    /// <param name="serverException">The server error that caused the logout.</param>
    public async Task LogoutOnServerExceptionAndPromptLogin(ServerCodeErrorException serverException)
    {
        await LogoutOnServerException(serverException);

        // Only opening the login dialog is guarded: an exception from that step is logged and
        // swallowed, while one from the logout step propagates to the caller.
        try
        {
            var parameters = new LoginDialogParameters("Account");
            dialogsService.ShowLoginDialog(parameters);
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    private void ShowErrorMessage(string message)
    {
        string title = QuareFen.Localization.Resources.SharedStrings.ErrorTitle;
        dialogsService.ShowErrorMessage(message, title);
    }
}
