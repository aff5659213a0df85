/*
 * Code-behind window and view model for setting a new account password. Changes in the two
 * PasswordBox controls reach the view model through commands that copy their text into NewPassword
 * and ConfirmedPassword. SetPasswordCommand is enabled only when both values are non-empty and
 * equal and no request is running, and that check also writes the mismatch message. SetPassword
 * sends the password to the BrivoVia service when a user is signed in and then closes the dialog.
 * Two server codes close the dialog and hand off to the logout handler, and every other failure
 * becomes a message in ErrorText.
 */
using System;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using QuareFen.Localization.Resources;
using MiraLor.DialogServices;
using Prism.Commands;
using Prism;
using QuareFen.BrivoVia;
using Prism.Events;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Threading;
using QuareFen.Account;
using QuareFen.Logging;
using MiraLor.BrivoVia;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using BrivoViaException = MiraLor.BrivoVia.Errors.BrivoViaException;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Controls.Dialogs.SetPassword;

public partial class SetPasswordDialog : DialogWindow2, IDialogWindow
{
    public SetPasswordDialog()
    {
        InitializeComponent();
    }
}

public class SetPasswordViewModel : DialogAware
{
    private readonly IBrivoViaService brivoViaService;
    private readonly Login.ServerLogoutHandler serverLogoutHandler;

    private string errorText = null;
    private string newPassword = null;
    private string confirmedPassword = null;
    private bool isBusy = false;

    public SetPasswordViewModel(
        IBrivoViaService brivoViaService,
        Login.ServerLogoutHandler serverLogoutHandler)
    {
        this.brivoViaService = brivoViaService;
        this.serverLogoutHandler = serverLogoutHandler;

        SetPasswordCommand = new DelegateCommand(SetPassword, CanSetPassword)
            .ObservesProperty(() => NewPassword)
            .ObservesProperty(() => ConfirmedPassword)
            .ObservesProperty(() => IsBusy);

        NewPasswordChangedCommand = new DelegateCommand<EventToCommandArgs>(NewPasswordChanged);
        ConfirmedPasswordChangedCommand = new DelegateCommand<EventToCommandArgs>(ConfirmedPasswordChanged);
    }

    public ICommand SetPasswordCommand { get; }

    public ICommand NewPasswordChangedCommand { get; }

    public ICommand ConfirmedPasswordChangedCommand { get; }

    public bool IsBusy { 
        get => isBusy; 
        private set => SetProperty(ref isBusy, value);
    }

    public string ErrorText
    {
        get => errorText;
        private set => SetProperty(ref errorText, value);
    }

    public string NewPassword
    {
        get => newPassword;
        private set => SetProperty(ref newPassword, value);
    }

    public string ConfirmedPassword
    {
        get => confirmedPassword;
        private set => SetProperty(ref confirmedPassword, value);
    }

    /// <summary>
    /// Prism reruns this whenever NewPassword, ConfirmedPassword or IsBusy changes, so it also
    /// works as live validation. It clears ErrorText and sets the mismatch message only when both
    /// fields are filled but differ. For example, "abc" and "abd" disable the command and show
    /// PasswordMismatch, while "abc" and an empty field disable it without a message.
    /// </summary>
    private bool CanSetPassword()
    {
        bool execute = true;

        ErrorText = string.Empty;

        if (string.IsNullOrEmpty(NewPassword) ||
            string.IsNullOrEmpty(ConfirmedPassword) ||
            IsBusy)
        {
            execute = false;
        }
        else if (!NewPassword.Equals(ConfirmedPassword))
        {
            execute = false;
            ErrorText = SharedStrings.PasswordMismatch;
        }

        return execute;
    }

    /// <summary>
    /// Every exception is caught below, so a failed request shows a message or triggers logout
    /// instead of escaping the command handler.
    /// </summary>
    private async void SetPassword()
    {
        // Raising IsBusy disables the command while the request runs.
        IsBusy = true;
        ErrorText = string.Empty;

        try
        {
            // With no signed-in user the request is skipped, but the dialog still closes.
            if (brivoViaService.User.IsLogged)
            {
                await brivoViaService.SetPassword(NewPassword, CancellationToken.None);
            }

            RaiseRequestClose();
        }
        catch (ServerCodeErrorException serverCodeErrorEx) when (serverCodeErrorEx.Code == ApiErrorCode.ADD_PASSWORD_EXPIRED)
        {
            RaiseRequestClose();

            await serverLogoutHandler.LogoutOnServerException(serverCodeErrorEx);
        }
        catch (ServerCodeErrorException serverCodeErrorEx) when (serverCodeErrorEx.Code == ApiErrorCode.LOGOUT_SESSION)
        {
            RaiseRequestClose();

            await serverLogoutHandler.LogoutOnServerExceptionAndPromptLogin(serverCodeErrorEx);
        }
        catch (ServerUnavailableException)
        {
            ErrorText = SharedStrings.NoConnectionError;
        }
        catch (BrivoViaException e)
        {
            ErrorText = e.GetLocalizedErrorMessage();
        }
        catch (Exception)
        {
            ErrorText = SharedStrings.OSM_GenericErrorMessage;
        }
        finally
        {
            // Clearing IsBusy lets the command re-evaluate CanSetPassword, which clears ErrorText.
            // The request error is saved first and restored afterwards so it stays visible. If
            // that re-evaluation wrote a mismatch message instead, the mismatch message is kept.
            string requestError = ErrorText;
            IsBusy = false;
            if (string.IsNullOrEmpty(ErrorText))
            {
                ErrorText = requestError;
            }
        }
    }

    /// <summary>
    /// Only a PasswordBox parameter is read, and any other parameter leaves NewPassword unchanged.
    /// The text is copied here because PasswordBox.Password cannot be data-bound.
    /// </summary>
    private void NewPasswordChanged(EventToCommandArgs args)
    {
        if (args.CommandParameter is System.Windows.Controls.PasswordBox newPasswordBox)
        {
            NewPassword = newPasswordBox.Password;
        }
    }

    /// <summary>
    /// Uses the same pattern as NewPasswordChanged, and each copy triggers the command's
    /// re-evaluation through ObservesProperty.
    /// </summary>
    private void ConfirmedPasswordChanged(EventToCommandArgs args)
    {
        if (args.CommandParameter is System.Windows.Controls.PasswordBox confirmedPasswordBox)
        {
            ConfirmedPassword = confirmedPasswordBox.Password;
        }
    }
}
